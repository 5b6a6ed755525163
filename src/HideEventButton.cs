/*
 * Shows its GameObject only while the server's UTC time lies within the guild rank event term,
 * both ends inclusive. Index 0 holds the begin time and index 1 the end, checked once in Start.
 */
using System;
using UnityEngine;
using DinosaurLib;

/// <summary>
/// Hide event button.
/// イベント期間でなかったらイベントを隠す
/// </summary>
public class HideEventButton : MonoBehaviour
{
	private enum DateType
	{
		Begin = 0,
		End = 1,
	}
	void Start ()
	{
		DateTime apiTime = DApiReceiverData.apiUtcDateTime;
		DateTime endTime = DApiReceiverData.masterGuildRankEventTermSetting [(int)DateType.End];
		DateTime beginTime = DApiReceiverData.masterGuildRankEventTermSetting [(int)DateType.Begin];

		if(beginTime<= apiTime && endTime >= apiTime)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
