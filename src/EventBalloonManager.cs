/*
 * Shows a trophy balloon while the league bonus event is running, and a chest balloon while the
 * guild treasure event is running and the player has joined it. A coroutine started in Start polls
 * every three seconds. Each pass toggles the balloons from the event windows, lays them out, then
 * compares their active states with the previous pass. A change clears _positionUpdated and skips
 * the wait, so the next pass at once repositions the balloons and restarts their bobbing tweens.
 * Once the layout is done, UpdatePosition does nothing until another change.
 */
using System.Collections;
using UnityEngine;
using System;
using DinosaurLib;

public class EventBalloonManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _trophyBalloon;
    [SerializeField]
    private GameObject _chestBalloon;
    [SerializeField]
    private Vector2 _leftPos = new Vector2 (96f, -33f);
    [SerializeField]
    private Vector2 _midPos = new Vector2 (140f, -33f);
    [SerializeField]
    private Vector2 _rightPos = new Vector2 (184f, -33f);
    private bool _positionUpdated = false;

    /// <summary>
    /// Active states seen on the previous pass; they start false to match the hidden balloons, so
    /// the first activation counts as a change.
    /// </summary>
    private bool oldTrophyBalloonActiveFlag = false;
    private bool oldChestBalloonActiveFlag = false;

    // Use this for initialization
    void Start ()
    {
        _trophyBalloon.SetActive (false);
        _chestBalloon.SetActive (false);
        oldTrophyBalloonActiveFlag = false;
        oldChestBalloonActiveFlag = false;
        StartCoroutine (UpdateCoroutine ());
    }

    private IEnumerator UpdateCoroutine ()
    {
        bool change = false;
        while (true) {
            CheckLeagueBonusEventCountDown ();
            CheckGuildTreasureEventCountDown ();
            UpdatePosition ();
            // MonitoringBalloon runs after UpdatePosition, so a change found here is laid out on
            // the next pass, which runs without waiting, then finds no change and waits.
            change = MonitoringBalloon ();
            if (change == false) {
                yield return new WaitForSeconds (3f);
            }
        }
    }

    private void CheckLeagueBonusEventCountDown ()
    {
        try {
            var r = DApiReceiverData.leagueBonusEvent;
            // Both counts must be positive, so the balloon shows only strictly inside the window;
            // the int cast truncates, so the first second after begin still counts as zero and
            // keeps it hidden.
            int endCountDownSec = (int)((r.end - DinoDateTime.GetDinosaurPstTime (false)).TotalSeconds);
            int startCountDownSec = (int)((DinoDateTime.GetDinosaurPstTime (false) - r.begin).TotalSeconds);
            if (endCountDownSec > 0 && startCountDownSec > 0) {
                if (_trophyBalloon != null && _trophyBalloon.activeSelf == false) {
                    _trophyBalloon.SetActive (true);
                }
            } else {
                if (_trophyBalloon != null && _trophyBalloon.activeSelf == true) {
                    _trophyBalloon.SetActive (false);
                }
            }
        } catch (Exception e) {
            // Any exception, such as the event data being null, is logged and leaves the balloon
            // as it was.
            DebugPlayMode.Log ("CheckLeagueBonusEventCountDown error e:" + e.ToString ());
        }
    }

    private void CheckGuildTreasureEventCountDown ()
    {
        try {
            var r = DApiReceiverData.masterGuildTreasure;
            int endCountDownSec = (int)((r.endDate - DinoDateTime.GetDinosaurPstTime (false)).TotalSeconds);
            int startCountDownSec = (int)((DinoDateTime.GetDinosaurPstTime (false) - r.beginDate).TotalSeconds);
            if (endCountDownSec > 0 && startCountDownSec > 0) {
                if (_chestBalloon != null && _chestBalloon.activeSelf == false) {
                    // The join check only gates showing the chest; once shown, it stays up until
                    // the window ends even if this check would later fail.
                    if (!GuildManager.IsJoinGuildTreasure ()) {
                        return;
                    }
                    _chestBalloon.SetActive (true);
                }
            } else {
                if (_chestBalloon != null && _chestBalloon.activeSelf == true) {
                    _chestBalloon.SetActive (false);
                }
            }
        } catch (System.Exception e) {
            DebugPlayMode.Log ("CheckGuildTreasureEventCountDown error e:" + e.ToString ());
        }
    }

    private bool MonitoringBalloon ()
    {
        bool ret = false;
        if (oldTrophyBalloonActiveFlag != _trophyBalloon.activeSelf) {
            _positionUpdated = false;
            ret = true;
        }
        if (oldChestBalloonActiveFlag != _chestBalloon.activeSelf) {
            _positionUpdated = false;
            ret = true;
        }
        oldTrophyBalloonActiveFlag = _trophyBalloon.activeSelf;
        oldChestBalloonActiveFlag = _chestBalloon.activeSelf;
        return ret;
    }

    private void UpdatePosition ()
    {
        if (_positionUpdated) {
            return;
        }
        // Two balloons take the left and right slots and a single one takes the middle; with
        // neither active nothing moves. With the defaults, both active puts the trophy at (96,
        // -33) and the chest at (184, -33).
        if (_trophyBalloon.activeSelf && _chestBalloon.activeSelf) {
            _trophyBalloon.transform.localPosition = _leftPos;
            _chestBalloon.transform.localPosition = _rightPos;
        } else if (_trophyBalloon.activeSelf && _chestBalloon.activeSelf == false) {
            _trophyBalloon.transform.localPosition = _midPos;
        } else if (_trophyBalloon.activeSelf == false && _chestBalloon.activeSelf) {
            _chestBalloon.transform.localPosition = _midPos;
        }
        SetTween ();
        _positionUpdated = true;
    }

    private void SetTween ()
    {
        if (_trophyBalloon.activeSelf && _chestBalloon.activeSelf) {
            TweenPosition tp = _trophyBalloon.GetComponent<TweenPosition> ();
            tp.from = _leftPos;
            // Each tween bobs 10 units upward from the balloon's slot, for example (96, -33) to
            // (96, -23); ResetToBeginning restarts it from its start before playing.
            tp.to = _leftPos + new Vector2 (0f, 10f);
            tp.ResetToBeginning ();
            tp.PlayForward ();
            tp = _chestBalloon.GetComponent<TweenPosition> ();
            tp.from = _rightPos;
            tp.to = _rightPos + new Vector2 (0f, 10f);
            tp.ResetToBeginning ();
            tp.PlayForward ();

        } else if (_trophyBalloon.activeSelf) {
            TweenPosition tp = _trophyBalloon.GetComponent<TweenPosition> ();
            tp.from = _midPos;
            tp.to = _midPos + new Vector2 (0f, 10f);
            tp.ResetToBeginning ();
            tp.PlayForward ();

        } else if (_chestBalloon.activeSelf) {
            TweenPosition tp = _chestBalloon.GetComponent<TweenPosition> ();
            tp.from = _midPos;
            tp.to = _midPos + new Vector2 (0f, 10f);
            tp.ResetToBeginning ();
            tp.PlayForward ();
        }
    }
}
