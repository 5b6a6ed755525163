/*
 * Shows the area and stage labels and a stage progress bar between the stages of a battle.
 * Initialize sets the totals and the callback, and Show snaps the bar to the current stage. Play
 * starts the animation in Update, which advances the bar by one stage step over about a second and
 * switches the stage label near the end. The callback runs 1.3 seconds after the animation stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using DinosaurLib;

namespace Battle
{

    public class StageInfoProgress : MonoBehaviour
    {
        public UILabel stageTitle;

        public UILabel stageProgress;

		Action action;

		// Tweenerを使うと上手くいかないので採用しない
        public UIProgressBar progressBar;

        bool finishProgress;

        float stepValue;

        int areaNo;

        int nowStage = 1;

        int totalStage;

        UISprite fg;

        const string FG_PATH = "progressBar/fg";

        void Awake()
        {
            var targetObj = this.gameObject.transform.Find(FG_PATH).gameObject;
            fg = targetObj.GetComponent<UISprite>();
        }
        void Start()
        {
            // finishProgress starts true, so Update does nothing until Play is called.
            sumTime = 0;
            finishProgress = true;
        }

        float sumTime;

        void Update()
        {
            if (finishProgress == false)
            {

                // With a single stage the bar has no step to move, so the animation stops at once.
                // AutoClose is not started in that case, and the callback is not called.
                if (totalStage == 1)
                {
                    //目盛りが足りない場合
                    finishProgress = true;
                    return;
                }

                fg.enabled = true;

                // The bar has totalStage - 1 intervals: with 5 stages each step is 0.25, and one
                // second of deltaTime adds about 0.25 to stepValue.
                float step = 1f / (float)(totalStage - 1);

                float dStep = step * Time.deltaTime;

                // Only Initialize resets stepValue, so each Play call adds another step on top of
                // the last.
                stepValue = stepValue + dStep;

                progressBar.value = stepValue;
                sumTime += Time.deltaTime;
                if (sumTime > 1)
                {
                    finishProgress = true;
                    StartCoroutine(AutoClose(1.3f));
                    sumTime = 0;
                }
                else if (sumTime > 0.8f)
                {
                    SetLabel(nowStage);
                }
                else
                {
                    SetLabel(nowStage - 1);
                }
            }
        }

        public void Initialize(int totalStage, int areaNo, Action action)
        {
            this.totalStage = totalStage;
            this.action = action;
            this.areaNo = areaNo;

            fg.enabled = false;
            stepValue = progressBar.value = 0;
            SetLabel();
        }

        public void Show()
        {
            // For example, stage 3 of 5 gives 2 / 4 = 0.5. On stage 1 the value is 0 and the
            // foreground sprite is hidden.
            float progress = (float)(nowStage - 1) / (float)(totalStage - 1);
            progressBar.value = progress;

            if (progress > 0f)
            {
                fg.enabled = true;
            }
            else
            {
                fg.enabled = false;
            }
        }

        public void Play()
        {
            finishProgress = false;
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_STAGE_PROGRESS, false);
        }

        public void SetNowStage(int nowStage, bool stageEffect = false)
        {
            this.nowStage = nowStage;
            if (!stageEffect)
            {
                SetLabel();
            }
            else
            {
                SetLabel(this.nowStage - 1);
            }

        }

        IEnumerator AutoClose(float sec)
        {
            yield return new WaitForSeconds(sec);

            if (action != null)
            {
                action();
            }
        }

        void SetLabel()
        {
            stageTitle.text = string.Format(Localization.Get("BattleMeneArea"), areaNo);
            stageProgress.text = string.Format(Localization.Get("BattleMeneStage"), nowStage, totalStage);
        }

        void SetLabel(int stage)
        {
            stageTitle.text = string.Format(Localization.Get("BattleMeneArea"), areaNo);
            stageProgress.text = string.Format(Localization.Get("BattleMeneStage"), stage, totalStage);
        }
    }
}
