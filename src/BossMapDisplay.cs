/*
 * Shows one dragon as an animated map figure: Initalize loads its second-generation animation,
 * plays the frame range from motion index 7, and mirrors it when direction is 2.
 */
using UnityEngine;

public class BossMapDisplay : MonoBehaviour
{
	public const string		PB_PATH		= "Prefab/Adventure/BossMapDisplay";

	[SerializeField]
	SsSprite				sDragon;

	public			void		Initalize( int dragonId, int dragonDirection )
	{
		SetDragon( dragonId );
		DragonDirection( dragonDirection );
	}

	public void SetDragon( int dragonId )
	{
		// Master entries are zero-based while ids start at 1, so id 1 reads entry 0.
		DinosaurLib.MasterDinosaur mdn = DinosaurLib.DApiReceiverData.dinosaurMasters[ dragonId - 1 ];
		sDragon.Pause();
		sDragon.Animation = DinosaurLib.Util.MakeCharaSsAnimation( DinosaurLib.Util.SSFileKind.DragonRGBA, dragonId, Dinosaur.Generation.GENERATION_2ND );
		sDragon._startAnimeFrame = mdn.motion.startFlame[ 7 ];
		sDragon._endAnimeFrame = mdn.motion.endFlame[ 7 ];
		sDragon.Play();
	}

	public void DragonDirection( int dir )
	{
		if( dir == 2 ) { // 後ろ向き
			sDragon.hFlip = true;
		} else { // 前向き.
			sDragon.hFlip = false;
		}
	}

	void Start()
	{}

	void Update()
	{}
}
