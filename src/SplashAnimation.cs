/*
 * Sets up a reward pop-up by choosing the icon texture, label text and colour from the reward
 * type. For experience and food rewards it also stops the particle rotation, and Destroy stops the
 * emitter.
 */
using UnityEngine;

public class SplashAnimation : MonoBehaviour
{
    public Animation number;

    public Texture2D[] image;

    public UILabel text;

    private static readonly Color JEWEL_MINE_COLOR = new Color(28.0f / 255.0f, 172.0f / 255.0f, 255.0f / 255.0f);

    /**
     * 初期化
     */
    public void Initalize(ObjectCollider.RewardType type, int num, int attributeId = 1)
    {
        // パーティクル取得
        ParticleEmitter particle = gameObject.GetComponent<ParticleEmitter>();
        // Without a ParticleEmitter nothing is set up.
        if (!particle)
        {
            DebugPlayMode.LogError("does not exist ParticleEmitter");
            return;
        }

        // image needs at least four entries: 0 for coin and speed-ups, 1 for experience, 2 for
        // food, 3 for every jewel kind. Types not listed leave the texture and label unchanged.
        switch (type)
        {
            case ObjectCollider.RewardType.TYPE_COIN:
                GetComponent<Renderer>().material.mainTexture = image[0];
                // {0:#,0} groups thousands with the current culture's separator, e.g. 12345 shows
                // as +12,345 in English and 0 as +0.
                text.text = "+" + string.Format("{0:#,0}", num);
                text.color = Color.yellow;
                break;
            case ObjectCollider.RewardType.TYPE_JEWELS:
                GetComponent<Renderer>().material.mainTexture = image[3];
                text.color = new Color(34.0f / 255.0f, 37.0f / 255.0f, 255.0f / 255.0f, 0.0f);
                // A jewel count of 0 shows the fixed half-time text instead of a number.
                if (num == 0)
                    text.text = "1/2 Time";
                else
                    text.text = string.Format("+{0:#,0}", num);
                break;
            case ObjectCollider.RewardType.TYPE_JEWEL_MINE:
                GetComponent<Renderer>().material.mainTexture = image[3];
                text.color = JEWEL_MINE_COLOR;
                text.text = string.Format("+{0:#,0}", num);
                break;
            case ObjectCollider.RewardType.TYPE_JEWELS_FOUNTAIN:
                GetComponent<Renderer>().material.mainTexture = image[3];
                text.text = "Bull's Eye";
                text.color = new Color(34.0f / 255.0f, 37.0f / 255.0f, 255.0f / 255.0f, 0.0f);
                break;
            case ObjectCollider.RewardType.TYPE_EXP:
                GetComponent<Renderer>().material.mainTexture = image[1];
                text.text = "+" + string.Format("{0:#,0}", num);
                text.color = new Color(240.0f / 255.0f, 44.0f / 255.0f, 255.0f / 255.0f, 0.0f);
                // Zero angular speed and no random rotation keep the experience and food icons
                // upright.
                particle.angularVelocity = 0.0f;
                particle.rndAngularVelocity = 0.0f;
                particle.rndRotation = false;
                break; 
            case ObjectCollider.RewardType.TYPE_FOODS:
                GetComponent<Renderer>().material.mainTexture = image[2];
                text.text = "+" + string.Format("{0:#,0}", num);
                text.color = new Color(0.0f, 222 / 255.0f, 255 / 255.0f, 0.0f);
                particle.angularVelocity = 0.0f;
                particle.rndAngularVelocity = 0.0f;
                particle.rndRotation = false;
                break;
            case ObjectCollider.RewardType.TYPE_ATTRIBUTE_FOOD:
                // attributeId counts from 1, so attributeId 1 uses element 0; it must stay between
                // 1 and the array length.
                GetComponent<Renderer>().material.mainTexture = attributeFoodImage[attributeId - 1];
                text.text = "+" + string.Format("{0:#,0}", num);
                text.color = new Color(0.0f, 222 / 255.0f, 255 / 255.0f, 0.0f);
                particle.angularVelocity = 0.0f;
                particle.rndAngularVelocity = 0.0f;
                particle.rndRotation = false;
                break;
            case ObjectCollider.RewardType.TYPE_HATCH_SPEED_UP:
            case ObjectCollider.RewardType.TYPE_BREED_SPEED_UP:
            case ObjectCollider.RewardType.TYPE_BUILD_SPEED_UP:
                GetComponent<Renderer>().material.mainTexture = image[0];
                // Speed-up rewards show the coin texture with no label.
                text.text = string.Empty;
                break;
        }
    }

    /**
     * 消す
     */
    void Destroy()
    {
        // パーティクル放出
        GetComponent<ParticleEmitter>().emit = false;
    }

    /// <summary>
    /// Textures for TYPE_ATTRIBUTE_FOOD, indexed by attribute ID minus one.
    /// </summary>
    public Texture2D[] attributeFoodImage;
}
