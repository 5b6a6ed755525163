/*
 * Button for one seed slot in the seine-generating menu. On each fixed step it shows the seed's
 * remaining making time on an assigned label. A click forwards its slot index to the
 * SeineGeneratingSelection on its grandparent.
 */
using UnityEngine;

/// <summary>
/// 種ボタン
/// </summary>
public class SeedsButton : ButtonBase 
{
	//メインUI上のインデックス
	int _index = 0;
	//所持種のデータ
	Seed _seedData;
	UILabel _seedTimer = null;

	public void Init(int index, Seed seed)
	{
		_index = index;
		_seedData = seed;
	}

	void FixedUpdate () 
	{
		if (_seedTimer != null)
		{
			if (_seedData.cData.generating == 1)
			{
				int _spanSeedTime = _seedData.cMaster.seedMakingTime;
				int tmpTime = (int)(DinoDateTime.GetDinosaurPstTime(false) - _seedData.cData.generatingBeginDateTime).TotalSeconds;
				if (tmpTime > _spanSeedTime){
					_seedTimer.enabled = false;
					return;
				}
				// For example, a seedMakingTime of 600 with 150 seconds elapsed since
				// generatingBeginDateTime shows 450. Past 600 the label hides, and at exactly 600
				// it shows 0.
				int time = _spanSeedTime - tmpTime;
				_seedTimer.text = CalcDateTime.IntToString(time);
				_seedTimer.enabled = true;
			}
			else
			{
				_seedTimer.enabled = false;
			}
		}
	}

	void OnClick()
	{
		if (ActionManager.action) {
		 return;
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		if (!_root) {
			_root = this.transform.parent.parent.gameObject;
		}
		SendMessage();
	}

	void SendMessage()
	{
		_root.GetComponent<SeineGeneratingSelection>().PlantSeed(_index);
	}

	public void SetSeedTimerLabel(UILabel label)
	{
		_seedTimer = label;
	}

}
