/*
 * Base MonoBehaviour for objects on the tile map. It turns mouse input into one of three things
 * (panning the map, moving the object in grid steps, or selecting it) and keeps
 * StageDirectorWithServer.mapData in step with where each object stands. The static
 * goSelectedObject is shared by every instance, so selecting one object first puts the previous
 * one to sleep. MObjectUnlockState blocks that switch while the selected object is moving,
 * shopping, moving a dinosaur or planting a seed. Grid cells and local positions convert through
 * Calc2DPos and Calc3DPos, which CanPlace, Place, MappingObject and DestroyPath build on. A move
 * starts with MMoveObject or MStartShop, continues through repeated MoveObjectWithMassUnit calls
 * while dragging, and MCancelMove puts it back; MakeMovePlane and DeleteMovePlane bracket the move
 * and swap which objects keep their image colliders.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// 맵 오브젝트의 js 대체 (CDecoration, Facility, MoveField, Usable)
public abstract class ObjectCollider : MonoBehaviour
{
    /// <summary>
    /// Set once a drag strays more than 0.5 units from its start; NyOnMouseUp reads it to skip
    /// selection after a pan and then clears it.
    /// </summary>
    protected bool boIsDragged;
    /// <summary>
    /// Whether the object's current grid cell is free to build on; MMoveObject and MStartShop seed
    /// it from PositionCanPlace, and MoveObjectWithMassUnit overwrites it with the outcome of each
    /// drag step.
    /// </summary>
    public bool boNoTouchOther;				// 건설할 공간이 확보되는지에 대한 상태변수

    /// <summary>
    /// Decremented by MPassDragon when one dinosaur is handed to another object.
    /// </summary>
    public int iNumDragon;					// 현재 들고 있는 공룡이 몇마리인가
    protected GameObject goMovePlane;			// 기존에 있던 volumetric plane
    /// <summary>
    /// Static, so the lookup in Start runs only while no instance has cached the director yet.
    /// </summary>
    protected static GameObject goStageDirector; // 스테이지 디렉터 내부 오브젝트명

    public Dinosaur[]			cDinosaur;		// 현재 들고 있는 공룡의 배열
    /// <summary>
    /// Shared by all instances; null means nothing is selected. MSleepObject sets it back to null,
    /// so code that selects another object must sleep the old one before assigning this field.
    /// </summary>
    public static GameObject	goSelectedObject = null;	// 현재 선택된 오브젝트
    /// <summary>
    /// World point under the mouse at the object's screen depth from the previous drag frame; the
    /// pan delta is the difference to the current point.
    /// </summary>
    public Vector3				vecPrevPos;		// 마우스로 드래그 할 때 직전의 마우스 위치
    public Vector3				vecStartPos;	// 마우스로 드래그 할 시작 위치

    public Vector3				vecInitPos;		// 스타트하는 포지션
    /// <summary>
    /// Index into cDinosaur of the dinosaur MPassDragon hands over; it must be a valid index.
    /// </summary>
    public int					iMoveDragonNum;	// 건물 또는 육지, 바다 이동할 공룡의 위치 번호

    /// <summary>
    /// Must hold a child named graphics, because SetMaterial, BuildingGraphics and GetMoveLine look
    /// it up by that name.
    /// </summary>
    public Transform			traGraphicsRoot;// select를 위한 그래픽의 루트 Transform

    public GameObject[] goSkyMoveLine; // 하늘 이동을 위한 빌보드를 포함한 라인
    public GameObject[] goSeaMoveLine;   // 바다 이동을 위한 빌보드를 포함한 라인
    public GameObject[] goWalkMoveLine;  // 땅 이동을 위한 빌보드를 포함한 라인

    /// <summary>
    /// Chooses which material's shader SetMaterial applies and which shader path is passed to
    /// SetShader.
    /// </summary>
    public enum FlashStage
    {
        Original = 0,
        Flash,
    }

    protected const int			JACKPOT_FIRST_COUNT = 2;
    protected const int			JACKPOT_FIRST_LV = 4;

    /// <summary>
    /// Coroutine of the looping construction sound; it is non-null while the sound plays, which
    /// stops PlayBuildingSound from starting a second loop.
    /// </summary>
    IEnumerator buildingSoundRoop;

    // 외부에서 세팅하는 마스 위치
    [SerializeField] protected Vector3 massPos;

    // 원본 셰이더
    [SerializeField] protected Material originalMaterial;
    [SerializeField] protected Material flashMaterial;

    /// <summary>
    /// Resource paths handed to SetShader for the unflashed and the flashing look.
    /// </summary>
    protected readonly string ORIGINAL_SHADER_PATH = "Shaders/Unlit - Transparent Colored";
    protected readonly string FLASHING_SHADER_PATH = "Shaders/FlashShader";

    protected const float PitchInOutScaleDifference = 0.27f;	// 줌인아웃시 차이

    #region 2014.9.4 건설 2단계에 대하여

    public enum BuildingStage
    {
        STATE_1ST = 0,
        STATE_2ND,
        STATE_FINISH
    };


    /// <summary>
    /// STATE_1ST picks the first building prefab in BuildingGraphics; any other value, including
    /// this default, picks the second.
    /// </summary>
    public BuildingStage eBuildingStage = BuildingStage.STATE_FINISH;

    #endregion

    /// <summary>
    /// STATE_MOVE, STATE_SHOP, STATE_MOVE_DINOSAUR and STATE_PLANT_SEED act as locks: while the
    /// selected object is in one of them, MObjectUnlockState returns false and taps or drags on
    /// other objects do not take the selection away.
    /// </summary>
    public enum State
    {
        STATE_SLEEP,
        STATE_SELECTED,
        STATE_CENTERING,
        STATE_MENU,
        STATE_MOVE,
        STATE_INFO,
        STATE_SHOP,
        STATE_BUY_ANOTHER, // no use. 20130225
        STATE_BUY_EGG, 	// no use. 20130225
        STATE_FOOD_GROWING, // 먹이 프로그래스바 갱신
        STATE_MOVE_DINOSAUR,
        STATE_PLANT_SEED, // 20130808

    };
    /// <summary>
    /// Decides how NyOnMouseDrag and NyOnMouseUp treat input; every assignment to it in this class
    /// is followed by MUpdateProgressbar so subclasses can refresh their display.
    /// </summary>
    public State eState;

    protected const string BUILDING_GRAPHICS_PATH0 = "Prefab/Item/obj_Building0";
    protected const string BUILDING_GRAPHICS_PATH1 = "Prefab/Item/obj_Building1";

    /// <summary>
    /// Subclasses set themselves up from the map data record passed by reference.
    /// </summary>
    public abstract void Init(ref DinosaurLib.MapObjectData data);

    /// <summary>
    /// NyOnMouseUp calls this with STATE_SELECTED after it has updated goSelectedObject.
    /// </summary>
    public abstract void MSetStatus(State state);

    public virtual void MSetDragon(GameObject goDragon) {}
    public virtual void MSetDragon(DinosaurLib.MasterDinosaur masterDinosaur) {}
    public virtual void MSetDragon(Object goDragon) {}

    public virtual void MUpdateProgressbar() {}

    public virtual void MDoneMove() {}

    public virtual void MDoneShopping() {}

    public virtual void MSpeedUp() {}
    protected virtual bool IsBalloon() { return false; }

    // 꾸미기 구조물 머티리얼 변경
    protected void ChangeMapObjMaterial()
    {
    }

    // Use this for initialization
    void Start()
    {
        if (goStageDirector == null)
        {
            goStageDirector = GameObject.Find("StageDirector");
        }

        ChangeMapObjMaterial();
    }

    /// <summary>
    /// Coroutine that glides the StageDirector object until its local x and z equal the negated
    /// local position of this object's parent, leaving y as it is. Speed is the starting distance
    /// divided by 0.5, so a 10 unit gap moves at 20 units per second, about half a second in all.
    /// The loop stops when the target is reached, when eState leaves STATE_CENTERING, or when the
    /// remaining offset is too small to normalize.
    /// </summary>
    public IEnumerator FocusOn()
    {
        // Entering STATE_CENTERING first lets a drag or sleep that changes eState cut the glide
        // short.
        eState = State.STATE_CENTERING;
        MUpdateProgressbar();
        // 현재 장치 위치(자리한 곳의 위치를 계산해서 마스 개념 없이 오브젝트 직접 이동)
        Vector3 vecStartPosition = -transform.parent.localPosition;
        GameObject goMapCamera	= GameObject.Find("StageDirector");
        float	fSpeed			= (vecStartPosition - goMapCamera.transform.position).magnitude / 0.5f;
        Vector3	vecVelocity		= Vector3.zero;
        while(eState == State.STATE_CENTERING &&
              (vecStartPosition.x != goMapCamera.transform.localPosition.x || vecStartPosition.z != goMapCamera.transform.localPosition.z))
        {
            vecVelocity		= vecStartPosition - goMapCamera.transform.localPosition;
            vecVelocity.Normalize();
            // Each axis moves toward the target by its own share of the speed, so x and z arrive
            // together along a straight line. MoveTowards never overshoots, but an offset too small
            // to normalize gives a zero direction and no step, so the loop ends there.
            if (vecVelocity == Vector3.zero) break;
            goMapCamera.transform.localPosition	= new Vector3(Mathf.MoveTowards(goMapCamera.transform.localPosition.x, vecStartPosition.x, Mathf.Abs(fSpeed * vecVelocity.x * Time.deltaTime)),
                                                                            goMapCamera.transform.localPosition.y,
                                                                            Mathf.MoveTowards(goMapCamera.transform.localPosition.z, vecStartPosition.z, Mathf.Abs(fSpeed * vecVelocity.z * Time.deltaTime)));

            yield return null;
        }

        this.eState = ObjectCollider.State.STATE_MENU;
        MUpdateProgressbar();
    }

    /// <summary>
    /// The speed is fixed once at the start, as in FocusOn, so the glide takes about half a second
    /// whatever the distance.
    /// </summary>
    public IEnumerator FocusOnNoStatusChange()
    {
        // 현재 장치 위치(자리한 곳의 위치를 계산해서 마스 개념 없이 오브젝트 직접 이동)
        Vector3					vecStartPosition	= -transform.parent.localPosition;
        GameObject			goMapCamera			= GameObject.Find("StageDirector");
        float					fSpeed				= (vecStartPosition - goMapCamera.transform.position).magnitude / 0.5f;
        Vector3					vecVelocity			= Vector3.zero;
        // This is the same camera glide as FocusOn, but it leaves eState alone, so only reaching
        // the target (or an offset too small to normalize) ends it.
        while(vecStartPosition.x != goMapCamera.transform.localPosition.x || vecStartPosition.z != goMapCamera.transform.localPosition.z)
        {
            vecVelocity		= vecStartPosition - goMapCamera.transform.localPosition;
            vecVelocity.Normalize();
            if (vecVelocity == Vector3.zero) break;
            goMapCamera.transform.localPosition	= new Vector3(Mathf.MoveTowards(goMapCamera.transform.localPosition.x, vecStartPosition.x, Mathf.Abs(fSpeed * vecVelocity.x * Time.deltaTime)),
                                                                goMapCamera.transform.localPosition.y,
                                                                Mathf.MoveTowards(goMapCamera.transform.localPosition.z,vecStartPosition.z, Mathf.Abs(fSpeed * vecVelocity.z * Time.deltaTime)));

            yield return null;
        }
    }

    #region change shader
    /// <summary>
    /// Does nothing here; overrides receive ORIGINAL_SHADER_PATH or FLASHING_SHADER_PATH just
    /// before SetMaterial runs.
    /// </summary>
    protected virtual void SetShader(string shaderPath) { }

    /// <summary>
    /// Runs the first sprite converter found under root, or under the parent object when root is
    /// null; nothing happens when there is no converter.
    /// </summary>
    public virtual void ChangeUnity2D(GameObject root = null)
    {
        GameObject rootObj = root;
        if (rootObj == null) rootObj = transform.parent.gameObject;

        Unity2dSpriteConverter converter = rootObj.GetComponentInChildren<Unity2dSpriteConverter>();
        if (converter != null) converter.Unity2dSpriteConver();
    }

    /// <summary>
    /// Puts the shader of either the original or the flash material on every SpriteRenderer under
    /// the graphics child, through each renderer's own material instance. Nothing changes unless
    /// both materials are assigned.
    /// </summary>
    protected virtual void SetMaterial(FlashStage stage)
    {
        if (this.originalMaterial == null) return;
        if (this.flashMaterial == null) return;

        Shader	shader = this.originalMaterial.shader;
        if (stage == FlashStage.Original)
        {
            shader	= this.originalMaterial.shader;
        }
        else
        {
            shader = this.flashMaterial.shader;
        }

        // Find returns null when no child is named graphics, and reading gameObject from it then
        // throws, so that child must exist.
        GameObject	rootObject	= this.traGraphicsRoot.Find("graphics").gameObject;
        SpriteRenderer[] sprites = rootObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.gameObject.GetComponent<Renderer>().material.shader = shader;
        }
    }

    /// <summary>
    /// Waits actFlame frames before switching; the default 2 applies the shader on the second frame
    /// after the coroutine starts, and 0 applies it at once.
    /// </summary>
    protected System.Collections.IEnumerator SetShaderNotImmediate(FlashStage status, int actFlame = 2)
    {
        for (int i = 0; i < actFlame; i++)
            yield return 0;

        if (status == FlashStage.Original) SetShader(this.ORIGINAL_SHADER_PATH);
        else SetShader(this.FLASHING_SHADER_PATH);

        SetMaterial(status);

        yield return 0;
    }

    /// <summary>
    /// Same switch as SetShaderNotImmediate with no frame delay.
    /// </summary>
    private void SetShaderNot(FlashStage status)
    {
        if (status == FlashStage.Original) this.SetShader(this.ORIGINAL_SHADER_PATH);
        else this.SetShader(this.FLASHING_SHADER_PATH);

        SetMaterial(status);
    }
    #endregion

    /// <summary>
    /// Flashes only while this is the selected object, and the flash lands two frames later.
    /// </summary>
    protected void FlashIfActive()
    {
        if (goSelectedObject == this.gameObject)
        {
            this.StartCoroutine(SetShaderNotImmediate(FlashStage.Flash, 2));
        }
    }

    /// <summary>
    /// Records the press point at the object's screen depth as both the start and the previous
    /// point, so the first drag frame pans by the movement since the press.
    /// </summary>
    protected virtual void NyOnMouseDown()
    {
        vecStartPos = vecPrevPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
    }

    protected virtual void NyOnMouseDrag()
    {
        Vector3	pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
        // Dragging an object that is selected and centering or showing its menu only deselects it;
        // the map does not pan in that frame.
        if ((goSelectedObject == this.gameObject) &&
            ((eState == State.STATE_CENTERING) || (eState == State.STATE_MENU)))
        {
            MSleepObject(true);
            return;
        }

        // In move or shop mode the drag moves this object over the grid instead of panning.
        if (eState == State.STATE_MOVE || eState == State.STATE_SHOP)
        {
            MoveObjectWithMassUnit();
        }
        else
        {
            // Another selected object is put to sleep when a pan starts on this one, unless it is
            // locked in a move, shop, dinosaur-move or seed state or the director is editing
            // paths.
            if ((goSelectedObject != this.gameObject) && (goSelectedObject != null)
                && (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE)
                && (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP)
                && (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR)
                && (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED)
                && (StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
               )
            {
                goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
            }
            // Beyond 0.5 units from the press point the gesture counts as a drag, and the
            // following mouse up won't select anything.
            if ((pos - vecStartPos).magnitude > 0.5f)
            {
                boIsDragged = true;
            }
            Vector3	newPos = pos - vecPrevPos;
            vecPrevPos = pos;
            // y is zeroed so the pan stays horizontal.
            newPos.y = 0;
            this.transform.parent.parent.SendMessage("Translate", newPos);
        }
    }

    /// <summary>
    /// Turns a plain tap into a selection. Nothing happens until StageDirectorWithServer reports
    /// that map objects have loaded, and selection only happens in the NORMAL visit type, outside
    /// move and shop states, and outside path editing.
    /// </summary>
    protected virtual void NyOnMouseUp()
    {
        if (!StageDirectorWithServer.makeMapObjectLoadEnd) return;

        // Balloon objects clear the shared menuButtonMove flag and all others set it;
        // CheckMenuButtonMove exposes the value.
        if (IsBalloon())
            menuButtonMove = false;
        else
            menuButtonMove = true;

        if (Option.VisitType == Option.VISIT_TYPE.NORMAL && boIsDragged == false && eState != State.STATE_MOVE && eState != State.STATE_SHOP
            && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
        {
            if (goSelectedObject != this.gameObject)
            {
                if (goSelectedObject != null)
                {
                    // Switching away from another selected object is allowed only when
                    // MObjectUnlockState agrees; otherwise the tap is ignored.
                    if (MObjectUnlockState())
                    {
                        goSelectedObject.SendMessage("MSleepObject", true);

                        goSelectedObject = this.gameObject;
                        StageDirectorWithServer.MSelectedObject(this.gameObject.transform.parent.tag);
                        this.MSetStatus(State.STATE_SELECTED);
                        BuildingSound(true);
                    }
                }
                else
                {
                    goSelectedObject = this.gameObject;
                    StageDirectorWithServer.MSelectedObject(this.gameObject.transform.parent.tag);
                    this.MSetStatus(State.STATE_SELECTED);
                    BuildingSound(true);
                }
            }
            else
            {
                // Tapping the already selected object selects it again unless it is moving a
                // dinosaur or planting a seed; the building sound is left as it is.
                if (eState != State.STATE_MOVE_DINOSAUR && eState != State.STATE_PLANT_SEED)
                {
                    goSelectedObject = this.gameObject;
                    StageDirectorWithServer.MSelectedObject(this.gameObject.transform.parent.tag);
                    this.MSetStatus(State.STATE_SELECTED);
                }
            }
        }
        boIsDragged = false;
    }

    // 194 강제로 NyOnMouseUp의 1분기 진입
    protected virtual void ForcingOnMouseUp() {}

    // 현재시간과 과거시간을 비교하여 현재까지 흐른 시간을 초단위로 반환한다.
    protected float SubstractTime(System.DateTime from, System.DateTime to)
    {
        // Positive when to is later than from and negative otherwise; from 10:00:00 to 10:01:30
        // gives 90.
        System.TimeSpan st = to - from;

        return (float)st.TotalSeconds;
    }

    // 질량을 고려한 이동
    private void MoveObjectWithMassUnit()
    {
        // Moves the object one drag step in move or shop mode. The mouse is projected at the
        // parent's depth, and its offset from the parent, flattened to y = 0, gives a candidate
        // position whose grid cell CanPlace tests. Larger steps also probe neighbouring cells. The
        // final branch either snaps through Place or follows the mouse freely, and boNoTouchOther
        // keeps the outcome for the next step.
        Vector3 vecMousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.parent.position).z));
        Vector3 vecMoveDelta = vecMousePos - transform.parent.position;

        vecMoveDelta.y = 0;

        // Grid cell of the proposed position, with the z scale as the footprint size.
        Vector3 centerPos = Calc2DPos(transform.parent.localPosition + vecMoveDelta, transform.localScale.z); // 충돌 검 영역 (중점)

        int nSizeOffet = (int)transform.localScale.z;
        bool canPlaceNow = CanPlace((int)centerPos.x, (int)centerPos.z, nSizeOffet);

        // 적당히 움직였다면
        if (vecMoveDelta.sqrMagnitude > 1f)
        {
            // 대칭하여 위치 바로잡기 
            int[] n = { 0, -1, 1 };
            // Neighbour probing happens only for steps longer than one unit (squared length above
            // 1). It starts from the proposed cell if the object last stood on a free cell, and
            // from its current cell otherwise.
            Vector3 nonEmptyPos = (boNoTouchOther == true && (canPlaceNow == false)) ? centerPos : Calc2DPos(transform.parent);

            if (canPlaceNow == false)
            {
                // World axes are rotated 45 degrees and x is mirrored against the grid, so each
                // sign pair of the world delta becomes one grid step. A delta of (+a, 0, +a)
                // converts to a grid x change of 0 and a z change of about +1.41a, so this
                // quadrant probes row z + 1 with x offsets 0, -1 and +1 in that order. The other
                // quadrants probe x - 1, x + 1 and z - 1 the same way, and the first free cell
                // wins.
                if (vecMoveDelta.x > 0)
                {
                    if (vecMoveDelta.z > 0) // 1분면
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            if (CanPlace((int)nonEmptyPos.x + n[i], (int)nonEmptyPos.z + 1, (int)transform.localScale.z))
                            {
                                centerPos.x = nonEmptyPos.x + n[i];
                                centerPos.z = nonEmptyPos.z + 1;
                                canPlaceNow = true;
                                break;
                            }
                        }
                    }
                    else // 4분면
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            if (CanPlace((int)nonEmptyPos.x - 1, (int)nonEmptyPos.z + n[i], (int)transform.localScale.z))
                            {
                                centerPos.x = nonEmptyPos.x - 1;
                                centerPos.z = nonEmptyPos.z + n[i];
                                canPlaceNow = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (vecMoveDelta.z > 0) // 2분면
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            if (CanPlace((int)nonEmptyPos.x + 1, (int)nonEmptyPos.z + n[i], (int)transform.localScale.z))
                            {
                                centerPos.x = nonEmptyPos.x + 1;
                                centerPos.z = nonEmptyPos.z + n[i];
                                canPlaceNow = true;
                                break;
                            }
                        }
                    }
                    else // 3분면
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            if (CanPlace((int)nonEmptyPos.x + n[i], (int)nonEmptyPos.z - 1, (int)transform.localScale.z))
                            {
                                centerPos.x = nonEmptyPos.x + n[i];
                                centerPos.z = nonEmptyPos.z - 1;
                                canPlaceNow = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // There are four outcomes. Free before and free now snaps in place. Free before but
        // blocked now either follows the mouse in red once the mouse is more than about 2.45 units
        // (squared 6) from the object, or stays put and still counts as free. Blocked before and
        // free now snaps and turns green. Blocked both times follows the mouse in red.
        if (boNoTouchOther == true && canPlaceNow == true)
        {
            Place((int)centerPos.x, (int)centerPos.z);
        }
        else
        {
            if (boNoTouchOther == true && canPlaceNow == false)
            {
                if ((vecMousePos - transform.position).sqrMagnitude > 6f)
                {
                    transform.parent.localPosition += vecMoveDelta;
                    ChangeMovePlaneColor(Color.red);
                }
                else
                    canPlaceNow = true;
            }
            else
            {
                if (boNoTouchOther == false && canPlaceNow == true)
                {
                    Place((int)centerPos.x, (int)centerPos.z);
                    ChangeMovePlaneColor(Color.green);

                }
                else
                {
                    if (boNoTouchOther == false && canPlaceNow == false)
                    {
                        transform.parent.localPosition += vecMoveDelta;
                        ChangeMovePlaneColor(Color.red);
                    }
                }
            }
        }
        // Each branch that flips this flag also recolours the plane, so the plane colour matches
        // it from one step to the next.
        boNoTouchOther = canPlaceNow;
    }

    /// <summary>
    /// Snaps the parent to the local position of grid cell (x, z), taking the footprint size from
    /// the x scale.
    /// </summary>
    public void Place(int x, int z)
    {
        Vector3 vecPos = Calc3DPos(x, z, transform.localScale.x);
        transform.parent.localPosition = vecPos;
    }

    /// <summary>
    /// Converts a parent transform's local position to the grid cell at the corner of its
    /// footprint, reading the size from the ObjectCollider beneath it. The position is rotated -45
    /// degrees about up, x is mirrored, and both axes are shifted by half the map minus half the
    /// object before rounding. With a 40 by 40 map and a 2 cell object, the local origin maps to
    /// cell (19, 19).
    /// </summary>
    public static UnityEngine.Vector3 Calc2DPos(Transform obj)
    {
        float objectScale = obj.GetComponentInChildren<ObjectCollider>().transform.localScale.x;
        Vector3 localPos = UnityEngine.Quaternion.AngleAxis(45f, UnityEngine.Vector3.down) * obj.transform.localPosition;
        Vector3 mapScale = StageDirectorWithServer.GetMapScale();

        localPos.x = UnityEngine.Mathf.Round(-localPos.x + mapScale.x / 2 - objectScale / 2);
        localPos.z = UnityEngine.Mathf.Round(localPos.z + mapScale.z / 2 - objectScale / 2);
        return localPos;
    }

    /// <summary>
    /// Same conversion for a free position and an explicit object size.
    /// </summary>
    public static UnityEngine.Vector3 Calc2DPos(Vector3 pos, float objectScale)
    {
        Vector3 mapScale = StageDirectorWithServer.GetMapScale();
        pos = UnityEngine.Quaternion.AngleAxis(45f, UnityEngine.Vector3.down) * pos;
        pos.x = UnityEngine.Mathf.Round(-pos.x + mapScale.x / 2 - objectScale / 2);
        pos.z = UnityEngine.Mathf.Round(pos.z + mapScale.z / 2 - objectScale / 2);
        return pos;
    }

    /// <summary>
    /// Inverse of Calc2DPos: it undoes the offset, mirrors x back and rotates 45 degrees the other
    /// way. Cell (19, 19) of a 40 by 40 map with a 2 cell object returns the local origin, and y
    /// stays 0.
    /// </summary>
    public static UnityEngine.Vector3 Calc3DPos(int x, int z, float scale)
    {
        Vector3 pos = new Vector3((float)x, 0, (float)z);
        Vector3 mapScale = StageDirectorWithServer.GetMapScale();

        pos.x -= (mapScale.x / 2 - scale / 2);
        pos.z -= (mapScale.z / 2 - scale / 2);

        pos.x = -pos.x;
        pos = UnityEngine.Quaternion.AngleAxis(-45f, UnityEngine.Vector3.down) * pos;
        return pos;
    }


    // 현재 object_collider 가 있는 위치에 건설할 수 있느냐를 체크한다.
    protected bool PositionCanPlace()
    {
        // Tests the footprint at the parent's current cell, sized by the x scale.
        Vector3 curPosVec = Calc2DPos(transform.parent);
        return CanPlace((int)curPosVec.x, (int)curPosVec.z, (int)transform.localScale.x);
    }

    // 여기서 default 건축은 가능 / path에 대해서는 예외 처리
    private bool CanPlace(int x, int z, int scale)
    {
        // A footprint of scale by scale cells starting at (x, z) is free when every cell is NONE
        // or PATH. mapData is indexed [z, x], so x = 3, z = 5, scale = 2 checks [5,3], [6,3],
        // [5,4] and [6,4]. Cells outside the array make the indexing throw, so callers must keep
        // the footprint on the map; scale 0 checks nothing and returns true.
        bool canPlace = true;
        for (int i = x; i < x + scale; i++)
        {
            for (int j = z; j < z + scale; j++)
            {
                if (StageDirectorWithServer.mapData[j, i] != MapData.ObjectType.NONE && StageDirectorWithServer.mapData[j, i] != MapData.ObjectType.PATH)
                {
                    canPlace = false;
                }
            }
        }

        return canPlace;
    }

    /// <summary>
    /// Sets up the move visuals. It spawns the MovePlane prefab under the parent, lying flat and
    /// turned 45 degrees like the grid axes, and sizes it by the x and z scale. It then lifts this
    /// collider and the graphics root to a fixed offset and places the plane below them.
    /// </summary>
    public virtual void MakeMovePlane()
    {
        Vector3 vecPos = transform.localPosition;
        goMovePlane = Instantiate(Resources.Load("Prefab/Object/MovePlane"), vecPos,
        Quaternion.AngleAxis(45, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right)) as GameObject;
        goMovePlane.transform.parent = this.transform.parent.transform;

        Vector3 vecScale = new Vector3(transform.localScale.x, transform.localScale.z, 1);
        goMovePlane.transform.localScale = vecScale;
        // (0, 0, -30) rotated 30 degrees about the x axis gives about (0, 15, -25.98); after the y
        // adjustment the graphics sit at (0, 14.8, -25.98) and the plane at (0, 13.41, -23.30).
        vecPos = Quaternion.AngleAxis(-30f, UnityEngine.Vector3.left) * UnityEngine.Vector3.back  * 30;
        vecPos.y -= 0.2f;
        transform.localPosition = traGraphicsRoot.transform.localPosition = vecPos;

        vecPos.y -= 1.39f;
        vecPos.z += 2.68f;

        goMovePlane.transform.localPosition = vecPos;

        if (boNoTouchOther)
            ChangeMovePlaneColor(Color.green);
        else
            ChangeMovePlaneColor(Color.red);

        // Disabling every listed object's image collider and then enabling this one's leaves the
        // moving object as the only one among them with an active BoxCollider.
        UnSetImageColliderAll();
        MSetImageCollider();
    }

    // 선택한 오브젝트를 제외한 모든 오브젝트 결합 콜라이더 세팅
    private void SetImageColliderAll()
    {
        // Re-enables the image collider of every object in the GameObjectList lists and single
        // slots, the same set UnSetImageColliderAll disables. Decoration entries without a
        // CDecoration are skipped; every other entry must have an ObjectCollider below it.
        int count = GameObjectList.foodhouse.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.foodhouse[i].GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }
        count = GameObjectList.obstacle.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.obstacle[i].GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        count = GameObjectList.habitats.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.habitats[i].GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        count = GameObjectList.decoration.Count;
        for (int i = 0; i < count; i++)
        {
            CDecoration cDeco = GameObjectList.decoration[i].GetComponentInChildren<CDecoration>();
            if(cDeco == null) { continue; }
            cDeco.MSetImageCollider();
        }

        count = GameObjectList.coinPot.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.coinPot[i].GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if (GameObjectList.nest != null)
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if (GameObjectList.lab != null)
        {
            GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if (GameObjectList.evolutionTemple != null)
        {
            GameObjectList.evolutionTemple.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if (GameObjectList.mapPortal != null)
        {
            GameObjectList.mapPortal.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }
        if (GameObjectList.mapGuild != null)
        {
            GameObjectList.mapGuild.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        count = GameObjectList.magicTemples.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.magicTemples[i].GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if (GameObjectList.melranorMansion != null)
            GameObjectList.melranorMansion.GetComponentInChildren<ObjectCollider>().MSetImageCollider();

        if (GameObjectList.seineGeneration != null)
            GameObjectList.seineGeneration.GetComponentInChildren<ObjectCollider>().MSetImageCollider();

        return;
    }

    // 모든 오브젝트 결합 콜라이더 언세팅
    protected void UnSetImageColliderAll()
    {
        // Counterpart of SetImageColliderAll, with the same null checks on single slots and
        // decorations.
        int count = GameObjectList.foodhouse.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.foodhouse[i].GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
        count = GameObjectList.obstacle.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.obstacle[i].GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
        count = GameObjectList.habitats.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.habitats[i].GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
        count = GameObjectList.coinPot.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.coinPot[i].GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
        count = GameObjectList.decoration.Count;
        for (int i = 0; i < count; i++)
        {
            CDecoration cDeco = GameObjectList.decoration[i].GetComponentInChildren<CDecoration>();
            if (cDeco == null) { continue; }
            cDeco.MUnSetImageCollider();
        }

        if (GameObjectList.lab != null)
        {
            GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if (GameObjectList.nest != null)
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }


        if (GameObjectList.evolutionTemple != null)
        {
            GameObjectList.evolutionTemple.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if (GameObjectList.mapPortal != null)
        {
            GameObjectList.mapPortal.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if (GameObjectList.mapGuild != null)
        {
            GameObjectList.mapGuild.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        count = GameObjectList.magicTemples.Count;
        for (int i = 0; i < count; i++)
        {
            GameObjectList.magicTemples[i].GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if (GameObjectList.melranorMansion != null)
            GameObjectList.melranorMansion.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();

        if (GameObjectList.seineGeneration != null)
            GameObjectList.seineGeneration.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();

        return;
    }

    /// <summary>
    /// Leaves the move visuals: it removes the plane, drops this collider and the graphics root
    /// back to (0, -0.39, 0), and re-enables the image colliders that MakeMovePlane turned off.
    /// </summary>
    public void DeleteMovePlane()
    {
        Destroy(goMovePlane);
        Vector3 vecPos = new Vector3(0, -0.39f, 0);
        transform.localPosition = vecPos;
        traGraphicsRoot.transform.localPosition = vecPos;

        this.SetImageColliderAll();
    }

    /// <summary>
    /// Logs and does nothing when there is no plane, for instance after MMoveObject(false).
    /// </summary>
    public void ChangeMovePlaneColor(Color color)
    {
        if(goMovePlane == null) { DebugPlayMode.Log("ERROR: NULL POINTER at ObjectCollider.cs"); return; }
         
        goMovePlane.GetComponent<Renderer>().material.SetColor("_TintColor", color);
    }

    /// <summary>
    /// Full selection: it sleeps the previously selected object, takes the selection and plays the
    /// optional sound. It also reports the parent's tag to the director, unmutes the building
    /// sound, flashes after two frames and starts the FocusOn glide.
    /// </summary>
    public virtual void MSelectObject(bool sound = true)
    {
        if (goSelectedObject &&
            goSelectedObject != this.gameObject)
        {
            goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
        }
        goSelectedObject = this.gameObject;
        if (sound) { SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT); }
        StageDirectorWithServer.MSelectedObject(this.transform.parent.tag);
        BuildingSound(true);

        this.StartCoroutine(SetShaderNotImmediate(FlashStage.Flash, 2));


        this.StartCoroutine(FocusOn());
    }

    /// <summary>
    /// Clears the shared selection whether or not this object held it and reports map to the
    /// director. When flashOff is set it restores the original shader after two frames; it also
    /// mutes the building sound.
    /// </summary>
    public virtual void MSleepObject(bool flashOff = true)
    {
        eState = State.STATE_SLEEP;
        MUpdateProgressbar();

        goSelectedObject = null;
        StageDirectorWithServer.MSelectedObject("map");

        if(flashOff) { 
            StartCoroutine(SetShaderNotImmediate(FlashStage.Original, 2));
        }

        BuildingSound(false);
    }

    /// <summary>
    /// Sleeps only when MObjectUnlockState allows it.
    /// </summary>
    public void MSleepObjectWithState()
    {
        if(MObjectUnlockState() == true) MSleepObject();
    }

    /// <summary>
    /// True when nothing is selected; false during path editing or while the selected object is in
    /// a move, shop, dinosaur-move or seed state.
    /// </summary>
    public static bool MObjectUnlockState()
    {
        if (StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT) return false;

        if (goSelectedObject != null)
        {
            ObjectCollider oc = goSelectedObject.GetComponent<ObjectCollider>();
            return (oc.eState != State.STATE_MOVE && oc.eState != State.STATE_SHOP && oc.eState != State.STATE_MOVE_DINOSAUR && oc.eState != State.STATE_PLANT_SEED);
        }
        return true;
    }

    /// <summary>
    /// Hands cDinosaur[iMoveDragonNum] to the receiver's MSetDragon, empties the slot and lowers
    /// iNumDragon. It then calls Habitat.MDisableMoveAllowAll and sleeps both objects. The receiver
    /// must carry an ObjectCollider on the same GameObject.
    /// </summary>
    public virtual void MPassDragon(GameObject dragonReceiver)
    {
        ObjectCollider ddReceiver = dragonReceiver.GetComponent<ObjectCollider>();
        ddReceiver.MSetDragon(cDinosaur[iMoveDragonNum]);
        cDinosaur[iMoveDragonNum] = null;
        Habitat.MDisableMoveAllowAll();
        iNumDragon--;
        MSleepObject(true);
        ddReceiver.MSleepObject(true);
    }

    /// <summary>
    /// Starts moving a placed object. It unflashes the object and removes its own cells from
    /// mapData before PositionCanPlace runs, so its own footprint doesn't count as blocked.
    /// vecInitPos keeps the start position for MCancelMove.
    /// </summary>
    public void MMoveObject(bool makeMovePlane = true)
    {
        eState = ObjectCollider.State.STATE_MOVE;
        MUpdateProgressbar();
        SetShader(this.ORIGINAL_SHADER_PATH);
        SetMaterial(ObjectCollider.FlashStage.Original);
        MappingObject(transform, MapData.ObjectType.NONE);
        boNoTouchOther = PositionCanPlace();
        if (makeMovePlane)
        {
            MakeMovePlane();
        }
        vecInitPos = this.transform.parent.localPosition;
    }

    /// <summary>
    /// Like MMoveObject, except that mapData is left as it is and the move plane is always made.
    /// </summary>
    public void MStartShop()
    {
        eState = ObjectCollider.State.STATE_SHOP;
        MUpdateProgressbar();
        SetShader(this.ORIGINAL_SHADER_PATH);
        SetMaterial(ObjectCollider.FlashStage.Original);
        boNoTouchOther = PositionCanPlace();
        MakeMovePlane();
        vecInitPos = this.transform.parent.localPosition;
    }

    /// <summary>
    /// The position is restored before MappingObject, which reads the parent's position to find the
    /// cells to mark; those cells get the type from GetObjectType.
    /// </summary>
    public virtual void MCancelMove()
    {
        transform.parent.localPosition = vecInitPos;
        MappingObject(transform, GetObjectType());
        DeleteMovePlane();
        MSleepObject(true);
    }

    /// <summary>
    /// Destroys the whole parent object instead of sleeping it, then clears the shared selection
    /// directly.
    /// </summary>
    public virtual void MCancelShopping()
    {
        StageDirectorWithServer.MSelectedObject("map");
        GameObject.Destroy(transform.parent.gameObject);
        goSelectedObject = null;
    }

    public virtual void MPlantSeed(GameObject seedReceiver) { }


    // 반투명 상태로 전환
    public void MSetSemitransparent()
    {
        // White at half alpha replaces the tint of every sprite under the graphics root.
        SpriteRenderer[]    spriteRenderers = traGraphicsRoot.GetComponentsInChildren<SpriteRenderer>();
        UnityEngine.Color   color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);

        foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
            spriteRenderer.color = color;
        }
    }

    // 반투명 상태 복귀
    public void MUnSetSemitransparent()
    {
        // Back to opaque white, which overwrites any other tint the sprites had.
        SpriteRenderer[] spriteRenderers = traGraphicsRoot.GetComponentsInChildren<SpriteRenderer>();
        UnityEngine.Color color = new UnityEngine.Color(1f, 1f, 1f, 1f);

        foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
            spriteRenderer.color = color;
        }
    }

    //  결합 콜라이더의 사용
    public void MSetImageCollider()
    {
        // Only the first BoxCollider found under the graphics root is toggled; if none is found,
        // nothing changes.
        BoxCollider collider = this.traGraphicsRoot.GetComponentInChildren<BoxCollider>();
        if(collider)
            collider.enabled = true;
    }

    //  결합 콜라이더의 미사용
    public void MUnSetImageCollider()
    {
        BoxCollider collider = this.traGraphicsRoot.GetComponentInChildren<BoxCollider>();
        if (collider)
            collider.enabled = false;
    }

    #region 2014.9.4 건설 2단계에 대하여
    // 건설 2단계 그래픽 변경 함수
    protected void BuildingGraphics(int squareSize)
    {
        // Swaps the graphics child for the building prefab of the current stage. DestroyImmediate
        // removes the old child at once, so Find never meets two children named graphics. Scale is
        // squareSize / 5, so a 3 cell object gets 0.6. BuildingSound then looks up the AudioSource
        // again under the new children to match the selection.
        DestroyImmediate(traGraphicsRoot.Find("graphics").gameObject);

        GameObject	goBuilding;
        if (this.eBuildingStage == BuildingStage.STATE_1ST)
            goBuilding = Instantiate(Resources.Load(BUILDING_GRAPHICS_PATH0)) as GameObject;
        else
            goBuilding = Instantiate(Resources.Load(BUILDING_GRAPHICS_PATH1)) as GameObject;

        goBuilding.name = "graphics";
        goBuilding.transform.parent = this.traGraphicsRoot;
        goBuilding.transform.localPosition = new Vector3(0, 0, 0);
        float	scale = squareSize / 5f;
        goBuilding.transform.localScale = new Vector3(scale, scale, scale);


        // 빌딩 점검 소리 출력(현재 선택된 오브젝트라면 유지)
        if (this.gameObject == ObjectCollider.goSelectedObject)
            BuildingSound(true);
        else
            BuildingSound(false);
    }
    #endregion

    protected void GetMoveLine()
    {
        // Copies the three move-line arrays from the MoveLineRoot on the graphics child; that
        // component must be present.
        MoveLineRoot	mlr = traGraphicsRoot.Find("graphics").GetComponent<MoveLineRoot>();
        goWalkMoveLine	= mlr.goWalkMoveLine;
        goSeaMoveLine	= mlr.goSeaMoveLine;
        goSkyMoveLine	= mlr.goSkyMoveLine;
    }

    public enum RewardType
    {
        TYPE_COIN,
        TYPE_FOODS,
        TYPE_EXP,
        TYPE_JEWELS,
        TYPE_JEWELS_FOUNTAIN,
        TYPE_JEWEL_MINE,
        TYPE_HATCH_SPEED_UP,
        TYPE_BREED_SPEED_UP,
        TYPE_BUILD_SPEED_UP,
        TYPE_ATTRIBUTE_FOOD,        // 속성 먹이

    }

    // 보상 알림 메시지
    protected void MakeSplash(RewardType type, int value = 0, int attributeId = 1)
    {
        // 보상 프리팹을 붙이는데, 
        string path = "Prefab/Item/Splash";

        // Spawns the splash under the graphics root so the offset (0, 1030, -1500) and the 30
        // degree tilt apply in that space. It then reparents the splash to the parent's parent;
        // Unity keeps the world pose on reparenting, so the splash stays put but no longer moves
        // with the graphics.
        GameObject splash = Instantiate(Resources.Load(path)) as GameObject;
        splash.transform.parent = traGraphicsRoot;

        // 위치, 스케일 조정
        splash.transform.localPosition = new Vector3(0, 1030, -1500);
        splash.transform.localRotation = Quaternion.Euler(30, 0, 0);
        splash.transform.localScale = new Vector3(1, 1, 1);

        SplashAnimation splashAni = splash.GetComponent<SplashAnimation>();

        // Coin and the three speed-up types play a sound; the other types are silent.
        if (type == RewardType.TYPE_COIN) SoundManager.PlaySE(SoundManager.SE_TYPE.COIN_COLLECT);
        else if (type == RewardType.TYPE_HATCH_SPEED_UP || type == RewardType.TYPE_BREED_SPEED_UP || type == RewardType.TYPE_BUILD_SPEED_UP) SoundManager.PlaySE(SoundManager.SE_TYPE.TICKET_SPEEDUP);
        

        // 스크립트에 보상 타입에 따른 설정.
        splashAni.Initalize(type, value, attributeId);


        // 처음 위치로 옮김
        splash.transform.parent = this.transform.parent.parent;
    }

    // 보상 알림 메시지
    protected void TicketSpeedUpSplash(RewardType type, int squareSize = 2)
    {
        // 보상 프리팹을 붙이는데, 
        string path = "Prefab/Item/TicketSpeedupMapObj";

        // Same spawn-then-reparent pattern with the speed-up prefab. For footprint sizes 3 to 6,
        // scale grows by about 0.375 and particle start size by 3 per step, so size 4 gives 2.125
        // and 11.5. Any other size, including the default 2, uses 1 and 5.5. Hatch speed-ups sit
        // lower, at 830 instead of 890.
        GameObject splash = Instantiate(Resources.Load(path)) as GameObject;
        splash.transform.parent = traGraphicsRoot;

        // 위치, 스케일 조정
        splash.transform.localPosition = new Vector3(0, 890, -1500);
        splash.transform.localRotation = Quaternion.Euler(0, 0, 0);

        if (type == RewardType.TYPE_HATCH_SPEED_UP)
        {
            splash.transform.localPosition = new Vector3(0, 830, -1500);
        }

        switch (squareSize)
        {
            case 3:
        	splash.transform.localScale = new Vector3(1.75f, 1.75f, 1.75f);
            splash.GetComponent<ParticleEffectScale>().SetStartSize(8.5f);
                break;
            case 4:
        	splash.transform.localScale = new Vector3(2.125f, 2.125f, 2.125f);
            splash.GetComponent<ParticleEffectScale>().SetStartSize(11.5f);
                break;
            case 5:
            splash.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        	splash.GetComponent<ParticleEffectScale>().SetStartSize(14.5f);
                break;
            case 6:
            splash.transform.localScale = new Vector3(2.87f, 2.87f, 2.87f);
        	splash.GetComponent<ParticleEffectScale>().SetStartSize(17.5f);
                break;
            default:
        	splash.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        	splash.GetComponent<ParticleEffectScale>().SetStartSize(5.5f);
            break;
        }

        // 처음 위치로 옮김
        splash.transform.parent = this.transform.parent.parent;
    }


    #region 2014. 10. 3 오브젝트 음향 제어

    // PlayBuildingSound <- StopBuildingSound 순으로 사용해야한다.
    protected void BuildingSound(bool isPlaying)
    {
        // Mutes or unmutes the first AudioSource under the graphics root. With sound effects off
        // in Option it stays muted either way, and without a source nothing happens.
        AudioSource source = traGraphicsRoot.GetComponentInChildren<AudioSource>();

        if (source != null)
        {
            source.mute = (isPlaying) ? false : true;

            if (Option.GetOption(Option.OPTION_TYPE.SE_ENABLED) == false)
                source.mute = true;
        }
    }

    /// <summary>
    /// Starts the looping construction sound once; further calls while it runs do nothing.
    /// </summary>
    public void PlayBuildingSound()
    {
        if (buildingSoundRoop == null)
        {
            buildingSoundRoop = SoundManager.PlayRoopSound(SoundManager.SE_TYPE.UNDER_CONSTRUCTION);
            StartCoroutine(buildingSoundRoop);
        }
    }

    // 건설 종료 시점, 건설 완료 시점에
    public void StopBuildingSound()
    {
        // Stopping the coroutine and clearing the field lets a later PlayBuildingSound start a new
        // loop.
        if (buildingSoundRoop != null)
        {
            StopCoroutine(buildingSoundRoop);
            buildingSoundRoop = null;
            SoundManager.StopSE();
        }
    }
    #endregion

    // Removes paths under this object's footprint.
    protected void DestroyPath()
    {
        // Walks the footprint (x scale wide, z scale deep) from the parent's cell and calls
        // MDestroy on the path object of each PATH cell, again indexing mapData as [z, x].
        Vector3	pos = Calc2DPos(transform.parent);

        for (int i = (int)pos.x; i < (int)(pos.x + transform.localScale.x); ++i)
        {
            for (int j = (int)pos.z; j < (int)(pos.z + transform.localScale.z); ++j)
            {
                if (StageDirectorWithServer.mapData[j, i] == MapData.ObjectType.PATH)
                {
                    GameObjectList.GetPath(j, i).MDestroy();
                }
            }
        }
    }

    // Map data updater.
    protected void MappingObject(Transform obj_collider, MapData.ObjectType type)
    {
        // Writes type into every footprint cell of the given collider; a 2 by 2 object at cell (4,
        // 7) sets [7,4], [8,4], [7,5] and [8,5]. Passing NONE frees the cells.
        Vector3 pos = Calc2DPos(obj_collider.parent);

        for (int i = (int)pos.x; i < (int)(pos.x + obj_collider.localScale.x); ++i)
        {
            for (int j = (int)pos.z; j < (int)(pos.z + obj_collider.localScale.z); ++j)
            {
                StageDirectorWithServer.mapData[j, i] = type;
            }
        }
    }

    /// <summary>
    /// Checks run in order and the first match wins; any other subclass gets NONE, which
    /// MCancelMove then writes back into its cells.
    /// </summary>
    public MapData.ObjectType GetObjectType()
    {
        if (this is CDecoration)
            return MapData.ObjectType.DECORATION;
        if (this is FoodHouse)
            return MapData.ObjectType.FOOD_HOUSE;
        if (this is Habitat)
            return MapData.ObjectType.HABITAT;
        if (this is Nest)
            return MapData.ObjectType.NEST;
        if (this is Obstacle)
            return MapData.ObjectType.OBSTACLE;
        if (this is CPath)
            return MapData.ObjectType.PATH;
        if (this is CoinPot)
            return MapData.ObjectType.COIN_POT;
        if (this is JewelMine)
            return MapData.ObjectType.JEWEL_MINE;
        if (this is Storage)
            return MapData.ObjectType.STORAGE;
        if (this is Lab)
            return MapData.ObjectType.LAB;
        if (this is EvolutionTemple)
            return MapData.ObjectType.EVOLUTION_TEMPLE;
        if (this is MagicTemple)
            return MapData.ObjectType.MAGIC_TEMPLE;
        if (this is MelranorMansion)
            return MapData.ObjectType.MELRANOR_MANSION;
        if (this is SeineGeneratingFacility)
            return MapData.ObjectType.SEINE_GENERATING;
        return MapData.ObjectType.NONE;
    }

    /// <summary>
    /// Static glide of the StageDirector to the negated target, with the same speed rule as
    /// FocusOn. A temporary 1000 by 1000 BoxCollider named Input Canceler, set at a fixed pose,
    /// exists only for the glide and is destroyed when it ends.
    /// </summary>
    public static IEnumerator FocusOnVector3(Vector3	target)
    {
        target = -target;

        // 이동 방지.
        GameObject	goInputCanceler = new GameObject();
        goInputCanceler.AddComponent<BoxCollider>().size = new Vector3(1000f, 1000f, 0f);
        goInputCanceler.transform.localRotation = Quaternion.AngleAxis(30f, UnityEngine.Vector3.right);
        goInputCanceler.transform.position = new Vector3(0f, 22f, -35f);
        goInputCanceler.name = "Input Canceler";

        // 시점이동.
        GameObject	goMapCamera			= GameObject.Find("StageDirector");
        float		fSpeed				= (target - goMapCamera.transform.position).magnitude / 0.5f;
        Vector3		vecVelocity			= Vector3.zero;
        while(target.x != goMapCamera.transform.localPosition.x || target.z != goMapCamera.transform.localPosition.z)
        {
            vecVelocity = target - goMapCamera.transform.localPosition;
            vecVelocity.Normalize();
            if (vecVelocity == Vector3.zero) break;
            goMapCamera.transform.localPosition	= new Vector3(Mathf.MoveTowards(goMapCamera.transform.localPosition.x, target.x, Mathf.Abs(fSpeed * vecVelocity.x * Time.deltaTime)),
                                                                goMapCamera.transform.localPosition.y,
                                                                Mathf.MoveTowards(goMapCamera.transform.localPosition.z, target.z, Mathf.Abs(fSpeed * vecVelocity.z * Time.deltaTime)));

            yield return null;
        }

        Destroy(goInputCanceler);
    }

    /// <summary>
    /// Writes the time, formatted by CalcDateTime.IntToString, into timerRemain.
    /// </summary>
    protected void RemainTime(Text timerRemain, Image fg, int time)
    {
        timerRemain.text = CalcDateTime.IntToString(time);
    }

    /// <summary>
    /// Shared by all instances; NyOnMouseUp sets it to false for balloon objects and to true for
    /// all others.
    /// </summary>
    static	protected bool	menuButtonMove	= true;
    /// <summary>
    /// Slope and intercept of y = slope * x + intercept.
    /// </summary>
    public class LinearFunctionReslut
    {
        public float slope;
        public float intercept;
    }
    public static bool CheckMenuButtonMove()
    {
        return menuButtonMove;
    }
    /// <summary>
    /// Line through two points: the slope is the rise over the run and the intercept comes from v2.
    /// (0, 1) and (2, 5) give slope 2 and intercept 5 - 2 * 2 = 1. Equal x values make the float
    /// division yield infinity or NaN rather than throw.
    /// </summary>
    public static LinearFunctionReslut CalLinearfunction(Vector2 v1, Vector2 v2)
    {
        LinearFunctionReslut returnValue = new LinearFunctionReslut();
        // y=ax+b
        float equation_a = (v2.y - v1.y) / (v2.x - v1.x);				// 성분 구하기
        float equation_b = v2.y - ((v2.x) * equation_a);						// 상수 구하기
        returnValue.slope = equation_a;
        returnValue.intercept = equation_b;
        return returnValue;
    }
}
