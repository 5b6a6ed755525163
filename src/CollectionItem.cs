/*
 * Shows one cell of the dinosaur collection grid. Initalize stores the collection value and the
 * owner screen, then fills the attribute icon, picture, number and New mark from the master entry;
 * without a master it shows an empty cell numbered by the collection value. A click is sent by
 * SendMessage to the owner's TapCollection with this item.
 */
using UnityEngine;
using DinosaurLib;


public class CollectionItem : MonoBehaviour
{
    public const string
        PREFAB_PATH = "Prefab/Collection/CollectionItem";
    public UISprite attributeIcon;
    public UISprite chrIcon;
    public UISprite inner;
    public UISprite newImage;
    public UILabel no;
    /// <summary>
    /// Stays 0 when no master was given, and TapCollection ignores items whose id is 0.
    /// </summary>
    int _dinosaurMasId;
    int _dinosaurCollection;

    GameObject _root;

    string ATTRIBUTE_ICON_THUMBNAIL_EMPTY = "Bg_Cmm_Thumbnail0";

    //  ============================================================
    //  コレクションアイテム
    //  ============================================================

    public void Initalize(MasterDinosaur master, int dinosaurCollection, int dinosaurCollectionViewManages, GameObject root)
    {
        _root = root;
        _dinosaurCollection = dinosaurCollection;
        if (master != null)
        {
            _dinosaurMasId = master.id;
            SetParame(master, dinosaurCollection, dinosaurCollectionViewManages);
        }
        else
        {
            SetParameNoMasterData(dinosaurCollection);
        }
    }

    public int getDinosaurMasId()
    {
        return _dinosaurMasId;
    }

    public int getDinosaurCollection()
    {
        return _dinosaurCollection;
    }

    public void SetNewImage(bool isNew)
    {
        this.newImage.gameObject.SetActive(isNew);
    }

    void SetParame(MasterDinosaur master, int dc, int dcvm)
    {
        // A value above 0 means collected: 4 or more uses the second picture and 1 to 3 the first.
        // Uncollected cells show the empty thumbnail and hide the picture.
        if (0 < dc)
        {
            //  属性
            attributeIcon.spriteName = Dinosaur.AttributeIconName(master.dinosaurAttributeId,Dinosaur.AttributeIconStatus.Thumbnail);
            // 絵柄
            if (4 <= dc)
            {
                chrIcon.spriteName = Dinosaur.DinosaurIconName(master.id, Dinosaur.DinoStatus.Sim2nd);
            }
            else
            {
                chrIcon.spriteName = Dinosaur.DinosaurIconName(master.id, Dinosaur.DinoStatus.Sim1St);
            }
        }
        else
        {
            attributeIcon.spriteName = ATTRIBUTE_ICON_THUMBNAIL_EMPTY;
            chrIcon.gameObject.SetActive(false);
        }
        // ナンバー
        no.text = string.Format("No.{0:d3}", master.id);

        // New表示
        this.newImage.gameObject.SetActive(1 == dcvm);
    }

    void SetParameNoMasterData(int number)
    {
        attributeIcon.spriteName = ATTRIBUTE_ICON_THUMBNAIL_EMPTY;
        chrIcon.gameObject.SetActive(false);
        // ナンバー
        no.text = string.Format("No.{0:d3}", number);
    }

    void OnClick()
    {
        // SendMessage finds the method by name, so the owner must have a TapCollection method that
        // takes this item.
        _root.SendMessage("TapCollection", this);
    }

}
