/*
 * Parents a spawned dinosaur under one of the movement lines chosen by its attribute and places it
 * at a random target point on that line. Land attributes go to walk lines and WATER to sea lines;
 * SetLine does not use the sky lines or their counter, and any other attribute leaves the dinosaur
 * untouched.
 */
using UnityEngine;
using DinosaurLib;


public class MoveLineRoot : MonoBehaviour
{
    public GameObject[] goSkyMoveLine;
    public GameObject[] goSeaMoveLine;
    public GameObject[] goWalkMoveLine;

    uint iNumSkyLineDinosaur;   //制作数(左右交互に動かすため)
    uint iNumSeaLineDinosaur;   //制作数(左右交互に動かすため)
    uint iNumWalkLineDinosaur;  //制作数(左右交互に動かすため)

    void Awake()
    {
        iNumSeaLineDinosaur = iNumSkyLineDinosaur = iNumWalkLineDinosaur = 0;
    }

    public void SetLine( ref Dinosaur dinosaur )
    {
        uint no = 0;
        switch ((EnumDinosaurAttribute)dinosaur.cMaster.dinosaurAttributeId)
        {
            case EnumDinosaurAttribute.FIRE:
            case EnumDinosaurAttribute.LEAF:
            case EnumDinosaurAttribute.EARTH:
            case EnumDinosaurAttribute.LIGHTNING:
            case EnumDinosaurAttribute.BRIGHTNESS:
            case EnumDinosaurAttribute.DARK:
			case EnumDinosaurAttribute.EPIC:
			case EnumDinosaurAttribute.BIRTHSTONE:
			case EnumDinosaurAttribute.SPRING:
			case EnumDinosaurAttribute.SUMMER:
			case EnumDinosaurAttribute.AUTUMN:
			case EnumDinosaurAttribute.WINTER:
			case EnumDinosaurAttribute.GALAXY:
			case EnumDinosaurAttribute.ZODIAC:
			case EnumDinosaurAttribute.SUN:
			case EnumDinosaurAttribute.MOON:
                iNumWalkLineDinosaur++;
                if (goWalkMoveLine.Length > 1)
                {
                    no = iNumWalkLineDinosaur % 2;
                }
                dinosaur.transform.parent = goWalkMoveLine[no].transform;
                // rand and stargets are declared in this case; switch sections share one scope, so
                // the WATER case reuses them.
                uint rand;
                var stargets = goWalkMoveLine[no].GetComponentsInChildren<TargetPoint>();
                // Random.Range with int arguments excludes the upper bound, so rand lies from 0 to
                // Length minus 1.
                rand = (uint)UnityEngine.Random.Range(0, stargets.Length);
                dinosaur.gameObject.GetComponent<DinosaurLineMove>()._target = stargets[rand].transform;
                dinosaur.transform.position = stargets[rand].transform.position;
                break;

            case EnumDinosaurAttribute.WATER:
                iNumSeaLineDinosaur++;
                if (goSeaMoveLine.Length > 1)
                {
                    no = iNumSeaLineDinosaur % 2;
                }
                dinosaur.transform.parent = goSeaMoveLine[no].transform;
                stargets = goSeaMoveLine[no].GetComponentsInChildren<TargetPoint>();
                rand = (uint)UnityEngine.Random.Range(0, stargets.Length);
                dinosaur.gameObject.GetComponent<DinosaurLineMove>()._target = stargets[rand].transform;
                dinosaur.transform.position = stargets[rand].transform.position;
                break;
        }
    }
}
