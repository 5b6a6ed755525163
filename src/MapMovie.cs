/*
 * Movie building on the map: it keeps its movie object scaled to the camera zoom, plays the select
 * sound and opens the make-movie dialog for the current player, and can spawn a splash effect.
 * Non-players get the movie object hidden, no zoom rescale and their tap-up swallowed. Awake
 * subscribes to the static camera pitch-out event and OnDestroy unsubscribes it.
 */
using UnityEngine;
using DinosaurLib;

public class MapMovie : ObjectCollider
{
    public GameObject goMovieObject;
    private Vector3 initMovieObjectScale;

    protected virtual void Awake()
    {
        StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;

        if (!CurrentPlayer.IsPlayer())
            goMovieObject.SetActive(false);

        // Read before the first rescale so every later zoom starts from the authored size.
        initMovieObjectScale = new Vector3(goMovieObject.transform.localScale.x, goMovieObject.transform.localScale.y, goMovieObject.transform.localScale.z);

        if (Camera.main != null)
            ObjectScaleChange(Camera.main.transform.localScale, initMovieObjectScale, goMovieObject);
    }

    void OnDestroy()
    {
        StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
    }

    private void mainCameraPitchOutEvent(Vector3 scale)
    {
        if (!CurrentPlayer.IsPlayer())
            return;

        ObjectScaleChange(scale, initMovieObjectScale, goMovieObject);
    }

    private void ObjectScaleChange(Vector3 scale, Vector3 initSc, GameObject goSc)
    {
        // Same two-point zoom fit as the other map buildings: initSc.x is the scale at maximum
        // zoom and initSc.x times min/max the scale at minimum zoom.
        var x = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initSc.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
        var y = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initSc.x);
        var reslut = ObjectCollider.CalLinearfunction(x, y);
        float num = reslut.slope * scale.x + reslut.intercept;
        goSc.transform.localScale = new Vector3(num, num, num);
    }

    public override void MSetStatus(State state)
    {
        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return;

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
    }

    public override void Init( ref MapObjectData data )
    {
    }

    public void MMovie()
    {
        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return;

        //タップしたときに音を出すように追加
        SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );

        // The coroutine is started on MainGUI rather than this component, so its lifetime follows
        // MainGUI.
        MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetMakeMovieDialog());
    }

    protected override void NyOnMouseDown()
    {
        //意味のないクリック
        if (CurrentPlayer.IsPlayer())
        {
            var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
            sr.color = ButtonBase.pushColor;
        }
        base.NyOnMouseDown();

    }

    protected override void NyOnMouseUp()
    {
        //意味のないクリック
        if (CurrentPlayer.IsPlayer())
        {
            base.NyOnMouseUp();
        }
    }

    protected override void ForcingOnMouseUp()
    {
        Debug.Log("MapPortal ForcingOnMouseUp");
        var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
        sr.color = ButtonBase.normalColor;
    }

    public void Splash()
    {
        // Splash passes 1 as the value; MakeSplash alone defaults to 0.
        MakeSplash(1);
    }
    void MakeSplash(int value = 0)
    {
        string path = "Prefab/Item/Splash";
        GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
        // The splash is first parented to traGraphicsRoot so the position, rotation and scale
        // below are in that space; reparenting to the grandparent afterwards keeps its world
        // placement.
        obj.transform.parent = traGraphicsRoot;
        obj.transform.localPosition = new Vector3(197f, 1200f, -1500f);
        obj.transform.localRotation = Quaternion.Euler(30, 0, 0);
        obj.transform.localScale = new Vector3(1, 1, 1);
        SplashAnimation splash = obj.GetComponent<SplashAnimation>();
		splash.Initalize(ObjectCollider.RewardType.TYPE_JEWEL_MINE, value, 1);
        obj.transform.parent = transform.parent.parent;
    }
}
