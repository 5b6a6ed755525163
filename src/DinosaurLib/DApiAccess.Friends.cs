using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Reflection;
using CielaSpike;

#if UNITY_IOS
#endif

namespace DinosaurLib
{
    /// <summary>
    /// Api通信クラス
    /// </summary>
    public partial class DApiAccess : MonoBehaviour
    {

        #region 交換所履歴

        /// <summary>
        /// 交換所履歴
        /// </summary>
        /// <param name="playerNo"></param>
        /// <param name="sendPlayerData"></param>
        /// <param name="history"></param>
        /// <returns></returns>
        public IEnumerator SetGuildTreasureItemHistory(int playerNo, SendPlayerData sendPlayerData, List<GuildTreasureItemHistory> history)
        {
            yield return Ninja.JumpBack;

            //送信するデータ項目を集める
            Dictionary<string, string> playerData = PackPlayerData(playerNo, sendPlayerData);

            //ユーザーの交換所履歴データを追加
            string historyJson = JsonMapper.ToJson(history);
            playerData["guildTreasureItemHistory"] = packSendData(historyJson);

            yield return Ninja.JumpToUnity;

            if (playerData["error"].Length > 0)
            {
                //このへんは、想定通りの進行
                //通常なら絶対に通らない
                DApiAccessResult msgErr = new DApiAccessResult();
                msgErr.code = DApiAccessResult.EnumResult.SET_GUILD_TREASURE_ITEM_HISTORY_ERROR;
                msgErr.msg = playerData["error"];
                SendMsg(msgErr);
                Debug.LogError(msgErr.msg);
                yield break;
            }

            //POST実行
            DApiAccessResult msg = new DApiAccessResult();

            string url = string.Format(URL_SET_GUILD_TREASURE_ITEM_HISTORY, Setting.DINOSAUR_API_PLAYER_DATA_PATH, playerNo);
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            WWW www = null;

            for (int i = 0; i < 3; i++)
            {
                if (url != null)
                {
                    WWWForm form = makeFormData(playerData);
                    www = new WWW(url, form);
                    yield return www;
                }
                else
                {
                    yield return null;
                }

                //戻りのデータ解析
                string value = setDinosaurApiData(www.text);

                //解析
                int sendvalue = 0;
                try
                {
                    if (value != null)
                    {
                        JSONObject dinosaurApiData = new JSONObject(value);

                        int code = (int)dinosaurApiData.GetField("code").n;
                        sendvalue = (int)dinosaurApiData.GetField("datas").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }
                //システムにメッセージ送信

                msg.code = DApiAccessResult.EnumResult.SET_GUILD_TREASURE_ITEM_HISTORY_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = sendvalue;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);

            msg = null;

            yield break;
        }
        #endregion

        #region 効果測定データ

        protected WWWForm MakeEffectMeasureDataToDinosaurApi()
        {
            WWWForm form = new WWWForm();

            try
            {
                string memberShipStMeasureInTotal = JsonMapper.ToJson(EffectMeasureData.memberShipStMeasureInTotal);
                string effectMeasureCoinJewels = JsonMapper.ToJson(EffectMeasureData.effectMeasureCoinJewels);
                string effectMeasureBillings = JsonMapper.ToJson(EffectMeasureData.effectMeasureBillings);
                string effectMeasureDinosaurSells = JsonMapper.ToJson(EffectMeasureData.effectMeasureDinosaurSells);
                string effectMeasureGoals = JsonMapper.ToJson(EffectMeasureData.effctMeasureGoals);
                string effectMeasureEggs = JsonMapper.ToJson(EffectMeasureData.effectMeasureEggs);
                string effectMeasureLabs = JsonMapper.ToJson(EffectMeasureData.effectMeasureLabs);
                string effectMeasureBattleInfos = JsonMapper.ToJson(EffectMeasureData.effectMeasureBattleInfos);
                string effectMeasureFoods = JsonMapper.ToJson(EffectMeasureData.effectMeasureFoods);
                string effectEvolutionLabs = JsonMapper.ToJson(EffectMeasureData.effectEvolutionLabs);
                string effectCollectionRewards = JsonMapper.ToJson(EffectMeasureData.effectCollectionRewards);
                string effectMeasureTickets = JsonMapper.ToJson(EffectMeasureData.effectMeasureTickets);
                string effectMeasureDailyBonuses = JsonMapper.ToJson(EffectMeasureData.effectMeasureDailyBonuses);
                string effectMeasureJewelAdds = JsonMapper.ToJson(EffectMeasureData.effectMeasureJewelAdds);

                memberShipStMeasureInTotal = ConvertCompressGZipBase64(memberShipStMeasureInTotal);
                effectMeasureCoinJewels = ConvertCompressGZipBase64(effectMeasureCoinJewels);
                effectMeasureBillings = ConvertCompressGZipBase64(effectMeasureBillings);
                effectMeasureDinosaurSells = ConvertCompressGZipBase64(effectMeasureDinosaurSells);
                effectMeasureGoals = ConvertCompressGZipBase64(effectMeasureGoals);
                effectMeasureEggs = ConvertCompressGZipBase64(effectMeasureEggs);
                effectMeasureLabs = ConvertCompressGZipBase64(effectMeasureLabs);
                effectMeasureBattleInfos = ConvertCompressGZipBase64(effectMeasureBattleInfos);
                effectMeasureFoods = ConvertCompressGZipBase64(effectMeasureFoods);
                effectEvolutionLabs = ConvertCompressGZipBase64(effectEvolutionLabs);
                effectCollectionRewards = ConvertCompressGZipBase64(effectCollectionRewards);
                effectMeasureTickets = ConvertCompressGZipBase64(effectMeasureTickets);
                effectMeasureDailyBonuses = ConvertCompressGZipBase64(effectMeasureDailyBonuses);
                effectMeasureJewelAdds = ConvertCompressGZipBase64(effectMeasureJewelAdds);

                memberShipStMeasureInTotal = WWW.EscapeURL(memberShipStMeasureInTotal);
                effectMeasureCoinJewels = WWW.EscapeURL(effectMeasureCoinJewels);
                effectMeasureBillings = WWW.EscapeURL(effectMeasureBillings);
                effectMeasureDinosaurSells = WWW.EscapeURL(effectMeasureDinosaurSells);
                effectMeasureGoals = WWW.EscapeURL(effectMeasureGoals);
                effectMeasureEggs = WWW.EscapeURL(effectMeasureEggs);
                effectMeasureLabs = WWW.EscapeURL(effectMeasureLabs);
                effectMeasureBattleInfos = WWW.EscapeURL(effectMeasureBattleInfos);
                effectMeasureFoods = WWW.EscapeURL(effectMeasureFoods);
                effectEvolutionLabs = WWW.EscapeURL(effectEvolutionLabs);
                effectCollectionRewards = WWW.EscapeURL(effectCollectionRewards);
                effectMeasureTickets = WWW.EscapeURL(effectMeasureTickets);
                effectMeasureDailyBonuses = WWW.EscapeURL(effectMeasureDailyBonuses);
                effectMeasureJewelAdds = WWW.EscapeURL(effectMeasureJewelAdds);

                form.AddField("memberShipStMeasureInTotal", memberShipStMeasureInTotal);
                form.AddField("effectMeasureCoinJewels", effectMeasureCoinJewels);
                form.AddField("effectMeasureBillings", effectMeasureBillings);
                form.AddField("effectMeasureDinosaurSells", effectMeasureDinosaurSells);
                form.AddField("effectMeasureGoals", effectMeasureGoals);
                form.AddField("effectMeasureEggs", effectMeasureEggs);
                form.AddField("effectMeasureLabs", effectMeasureLabs);
                form.AddField("effectMeasureBattleInfos", effectMeasureBattleInfos);
                form.AddField("effectMeasureFoods", effectMeasureFoods);
                form.AddField("effectEvolutionLabs", effectEvolutionLabs);
                form.AddField("effectCollectionRewards", effectCollectionRewards);
                form.AddField("effectMeasureTickets", effectMeasureTickets);
                form.AddField("effectMeasureDailyBonuses", effectMeasureDailyBonuses);
                form.AddField("effectMeasureJewelAdds", effectMeasureJewelAdds);

                int sendDataLength = 0;
                sendDataLength += memberShipStMeasureInTotal.Length;
                sendDataLength += effectMeasureCoinJewels.Length;
                sendDataLength += effectMeasureBillings.Length;
                sendDataLength += effectMeasureDinosaurSells.Length;
                sendDataLength += effectMeasureGoals.Length;
                sendDataLength += effectMeasureEggs.Length;
                sendDataLength += effectMeasureLabs.Length;
                sendDataLength += effectMeasureBattleInfos.Length;
                sendDataLength += effectMeasureFoods.Length;
                sendDataLength += effectEvolutionLabs.Length;
                sendDataLength += effectCollectionRewards.Length;
                sendDataLength += effectMeasureTickets.Length;
                sendDataLength += effectMeasureDailyBonuses.Length;
                sendDataLength += effectMeasureJewelAdds.Length;
                 
                DebugPlayMode.Log("Logout  length:" + sendDataLength);
                string formstring = string.Format("memberShipStMeasureInTotal={0}&effectMeasureCoinJewels={1}&effectMeasureBillings={2}&effectMeasureDinosaurSells={3}&effectMeasureGoals={4}&effectMeasureEggs={5}&effectMeasureLabs={6}&effectMeasureBattleInfos={7}&effectMeasureFoods={8}&effectEvolutionLabs={9}&effectCollectionRewards={10}&effectMeasureTickets={11}&effectMeasureDailyBonuses={12}&effectMeasureJewelAdds={13}"
                , memberShipStMeasureInTotal
                , effectMeasureCoinJewels
                , effectMeasureBillings
                , effectMeasureDinosaurSells
                , effectMeasureGoals
                , effectMeasureEggs
                , effectMeasureLabs
                , effectMeasureBattleInfos
                , effectMeasureFoods
                , effectEvolutionLabs
                , effectCollectionRewards
                , effectMeasureTickets
                , effectMeasureDailyBonuses
                , effectMeasureJewelAdds);
                DebugPlayMode.Log("Logout form:" + formstring);
            }
            catch (Exception e)
            {
                DebugPlayMode.LogError("MakeEffectMeasureDataToDinosaurApi e:" + e);
                form = null;
            }

            return form;
        }

        /// <summary>
        /// 効果測定データ送信
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="sendPlayerData"></param>
        /// <returns></returns>
        public IEnumerator SendEffectMeasureData(int uid, SendPlayerData sendPlayerData)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            yield return Ninja.JumpBack;

            //送信するデータ項目を集める
            Dictionary<string, string> playerData = PackPlayerData(uid, sendPlayerData);
            yield return Ninja.JumpToUnity;

            WWWForm form;
            form = MakeEffectMeasureDataToDinosaurApi();

            //フォームデータに送信データを設定
            form = AddFormData(form,playerData);
            if (form == null)
            {
                yield return null;
            }

            DApiAccessResult msg = new DApiAccessResult();

            if (form != null)
            {
                string url = string.Format(URL_SET_EFFECT_MEASURE_DATA, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid);
                DebugPlayMode.Log("SendEffectMeasureData url:" + url);

                //3回実行する
                for (int i = 0; i < 3; i++)
                {
                    IEnumerator ie = UnityHttpRequestDownload(url, form);
                    Coroutine procCor = StartCoroutine(ie);

                    yield return procCor;

                    string dinosaurApiData = (string)ie.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                    try
                    {
                        if (dinosaurApiData.Length > 0)
                        {
                            JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                            int code = (int)dinosaurApiDataOut.GetField("code").n;
                            DebugPlayMode.Log("code:" + code);
                            if (code == 1)
                            {
                                dlFlag = true;
                            }
                            else
                            {
                                errorMsg = "DinosaurAPI error code:" + code;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DebugPlayMode.Log("not json data:" + e);
                    }

                    msg.code = DApiAccessResult.EnumResult.SET_PLAYER_MAP_INFO_RECEV_ERROR;
                    msg.msg = errorMsg;

                    if (dlFlag)
                    {
                        msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                        break;
                    }
                    else
                    {
                        //エラー発生の為、５秒間待つ
                        yield return new WaitForSeconds(5);
                    }
                }
            }
            

            SendMsg(msg);

            msg = null;

            yield break;
        }
        #endregion

        #region フレンドリスト送信　setPlayerFriendLists

        /// <summary>
        /// フレンドリスト設定
        /// </summary>
        /// <param name="friendIdList">friendIdList</param>
        /// <returns>ステータス</returns>
        public IEnumerator SetPlayerFriendLists(int playerId, List<string> friendIdList)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                string url = null;
                WWW www = null;
                WWWForm form = new WWWForm();
                try{
                    string friendLists = string.Empty;
                    if (friendIdList.Count > 0)
                    {
                        friendLists = JsonMapper.ToJson(friendIdList);
                    }

                    friendLists = WWW.EscapeURL(friendLists);
                    url = string.Format(URL_SET_PLAYER_FRIEND_LISTS, Setting.DINOSAUR_API_FRIEND_PATH, playerId);
                    form.AddField("friendLists", friendLists);
                }
                catch(Exception e){
                    DebugPlayMode.Log("SetPlayerFriendLists e:"+e);
                    errorMsg = "SetPlayerFriendLists e:"+e;
                }

                if (url != null)
                {
                    DebugPlayMode.Log("SetPlayerFriendLists url:" + url);
                    DebugPlayMode.Log("SetPlayerFriendLists  length:" + url.Length);
                    www = new WWW(url, form);
                    yield return www;
                }
                else
                {
                    yield return null;
                }

                string dinosaurApiData = setDinosaurApiData(www.text);
                try{
                    if (dinosaurApiData != null)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch(Exception e){
                    DebugPlayMode.Log("not json data:" + e);
                }

                msg.code = DApiAccessResult.EnumResult.SET_FRIEND_LISTS_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);

            msg = null;
            yield break;
        }
        #endregion

        #region フレンド関連
        /// <summary>
        /// フレンドリスト取得
        /// </summary>
        /// <param name="playerId">playerId</param>
        /// <returns>ステータス</returns>
        public IEnumerator GetPlayerFriendLists(int playerId)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            List<PlayerFriendData> playerFriendData = new List<PlayerFriendData>();

            string url = string.Format(URL_GET_PLAYER_FRIEND_LISTS, Setting.DINOSAUR_API_FRIEND_PATH, playerId, CalcPlayerLv.CalcLv());

            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                IEnumerator ie1 = UnityHttpRequestDownload(url);

                Coroutine procCor = StartCoroutine(ie1);

                yield return procCor;

                string dinosaurApiData = (string)ie1.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (dinosaurApiData.Length > 0)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject datas = dinosaurApiDataOut.GetField("datas");
                            if (datas.type == JSONObject.Type.ARRAY)
                            {
                                playerFriendData = JsonMapper.ToObject<List<PlayerFriendData>>(datas.ToString());
                                DApiReceiverData.playerFriendDatas = playerFriendData;
                            }
                            else
                            {
                                DApiReceiverData.playerFriendDatas = null;
                            }

                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = playerFriendData;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);

            msg = null;
            yield break;
        }

        /// <summary>
        /// フレンドリスト取得ヘルパー用
        /// </summary>
        /// <param name="friendLists">friendLists</param>
        /// <returns>ステータス</returns>
        public IEnumerator GetPlayerHelperLists(int playerId, List<int> friendLists)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DApiAccessResult msg = new DApiAccessResult();
            List<PlayerFriendData> playerHelperLists = null;
            string url = null;
            WWWForm form = new WWWForm();
            try
            {
                string playerFriendLists = string.Empty;
                playerFriendLists = JsonMapper.ToJson(friendLists);
                playerFriendLists = WWW.EscapeURL(playerFriendLists);
                form.AddField("friendLists", playerFriendLists);
                url = string.Format(URL_GET_PLAYER_HELPER_LISTS, Setting.DINOSAUR_API_FRIEND_PATH, playerId, CalcPlayerLv.CalcLv());
            }
            catch (Exception e)
            {
                DebugPlayMode.Log("GetPlayerHelperLists e:" + e);
                errorMsg = "GetPlayerHelperLists e:" + e;
            }

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                string dinosaurApiData = string.Empty;

                if (url != null)
                {
                    DebugPlayMode.Log("GetPlayerHelperLists url:" + url);
                    DebugPlayMode.Log("GetPlayerHelperLists length:" + url.Length);

                    IEnumerator ie1 = UnityHttpRequestDownload(url,form);

                    Coroutine procCor = StartCoroutine(ie1);

                    yield return procCor;

                    dinosaurApiData = (string)ie1.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }
                else
                {
                    yield return null;
                }

                try
                {
                    if (dinosaurApiData.Length > 0)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject datas = dinosaurApiDataOut.GetField("datas");
                            if (datas.type == JSONObject.Type.ARRAY)
                            {
                                playerHelperLists = JsonMapper.ToObject<List<PlayerFriendData>>(datas.ToString());
                            }
                            else
                            {
                                playerHelperLists = null;
                            }

                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.HELPER_LISTS_DATA_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = playerHelperLists;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);

            msg = null;
            yield break;
        }

        public IEnumerator FriendSearch(int playerId, int friendId)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            PlayerFriendData playerFriendData = null;
            string url = string.Format(URL_GET_FRIEND_SEARCH, Setting.DINOSAUR_API_FRIEND_PATH, playerId, friendId);
            
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                IEnumerator ie1 = UnityHttpRequestDownload(url);

                Coroutine procCor = StartCoroutine(ie1);

                yield return procCor;

                string dinosaurApiData = (string)ie1.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (dinosaurApiData.Length > 0)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject datas = dinosaurApiDataOut.GetField("datas");
                            if (datas.type == JSONObject.Type.OBJECT)
                            {
                                playerFriendData = JsonMapper.ToObject<PlayerFriendData>(datas.ToString());
                            }

                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.FRIEND_SEARCH_DATA_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = playerFriendData;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);
            yield break;
        }

        /// <summary>
        /// フレンド申請
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public IEnumerator SetFriendPetition(int playerId,string friendPlayerId)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            string url = null;
            string lowerDinosaurApiData = string.Empty;
            try{
                url = string.Format(URL_GET_FRIEND_PETITION, Setting.DINOSAUR_API_FRIEND_PATH, playerId, friendPlayerId);
            }
            catch(Exception e){
                DebugPlayMode.Log("SetFriendPetition e:"+e);
                errorMsg = "SetFriendPetition e:"+e;
            }

            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                if (url != null)
                {
                    DebugPlayMode.Log("SetFriendPetition url:" + url);
                    DebugPlayMode.Log("SetFriendPetition  length:" + url.Length);

                    IEnumerator ie1 = UnityHttpRequestDownload(url);

                    Coroutine procCor = StartCoroutine(ie1);

                    yield return procCor;

                    lowerDinosaurApiData = (string)ie1.Current;
                    lowerDinosaurApiData = WWW.UnEscapeURL(lowerDinosaurApiData);
                }
                else
                {
                    yield return null;
                }


                try{
                    if (lowerDinosaurApiData.Length > 0)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(lowerDinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch(Exception e){
                    DebugPlayMode.Log("not json data:" + e);
                }

                msg.code = DApiAccessResult.EnumResult.FRIEND_PETITION_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);
            yield break;
        }

        public IEnumerator SetFriendStatus(int playerId, int friendId,int status)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            int result = 0;

            string url = null;

            try
            {
                url = string.Format(URL_SET_FRIEND_STATUS, Setting.DINOSAUR_API_FRIEND_PATH, playerId, friendId,status);
            }
            catch (Exception e)
            {
                DebugPlayMode.Log("SetFriendStatus e:" + e);
                errorMsg = "SetFriendStatus e:" + e;
            }

            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                if (url != null)
                {
                    DebugPlayMode.Log("SetFriendStatus url:" + url);
                    DebugPlayMode.Log("SetFriendStatus  length:" + url.Length);

                }
                else
                {
                    yield return null;
                    continue;
                }

                IEnumerator ie1 = UnityHttpRequestDownload(url);

                Coroutine procCor = StartCoroutine(ie1);

                yield return procCor;

                string dinosaurApiData = (string)ie1.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (dinosaurApiData != null)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            result = (int)dinosaurApiDataOut.GetField("datas").n;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }

                msg.code = DApiAccessResult.EnumResult.FRIEND_PETITION_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = result;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);
        }

        /// <summary>
        /// フレンド申請承認
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public IEnumerator SetFriendPetitionConfirm(int playerId, List<string> friendIdlists)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DApiAccessResult msg = new DApiAccessResult();

            if (friendIdlists.Count > 0)
            {
                string url = null;
                WWWForm form = new WWWForm();
                string dinosaurApiData = string.Empty;

                try
                {
                    string friendLists = string.Empty;
                    friendLists = JsonMapper.ToJson(friendIdlists);

                    friendLists = WWW.EscapeURL(friendLists);
                    form.AddField("friendLists", friendLists);
                    url = string.Format(URL_GET_FRIEND_PETITION_CONFIRM, Setting.DINOSAUR_API_FRIEND_PATH, playerId, CalcPlayerLv.CalcLv());
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("SetFriendPetitionConfirm e:" + e);
                    errorMsg = "SetFriendPetitionConfirm e:" + e;
                }

                //3回実行する
                for (int i = 0; i < 3; i++)
                {
                    if (url != null)
                    {
                        DebugPlayMode.Log("SetFriendPetitionConfirm url:" + url);
                        DebugPlayMode.Log("SetFriendPetitionConfirm  length:" + url.Length);

                        IEnumerator ie1 = UnityHttpRequestDownload(url,form);

                        Coroutine procCor = StartCoroutine(ie1);

                        yield return procCor;

                        dinosaurApiData = (string)ie1.Current;
                        dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                    }
                    else
                    {
                        yield return null;
                    }


                    try
                    {
                        if (dinosaurApiData.Length > 0)
                        {
                            JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                            int code = (int)dinosaurApiDataOut.GetField("code").n;
                            DebugPlayMode.Log("code:" + code);
                            if (code == 1)
                            {
                                JSONObject datas = dinosaurApiDataOut.GetField("datas");
                                DApiReceiverData.playerFriendDatas = JsonMapper.ToObject<List<PlayerFriendData>>(datas.ToString());
                                dlFlag = true;
                            }
                            else
                            {
                                errorMsg = "DinosaurAPI error code:" + code;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DebugPlayMode.Log("not json data:" + e);
                    }

                    msg.code = DApiAccessResult.EnumResult.FRIEND_PETITION_CONFIRM_RECEV_ERROR;
                    msg.msg = errorMsg;

                    if (dlFlag)
                    {
                        msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                        break;
                    }
                    else
                    {
                        //エラー発生の為、５秒間待つ
                        yield return new WaitForSeconds(5);
                    }
                }

                SendMsg(msg);
            }
            else
            {
                //データが０件だった場合は
                msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                msg.msg = "friend list cont 0";
                SendMsg(msg);

                yield return null;
            }

        }

        /// <summary>
        /// フレンドお気に入り設定
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public IEnumerator SetFriendFavorite(int playerId,int friendId,bool status)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            int st = 0;
            if (status)
            {
                st = 1;
            }
            string url = null;
            try{
                url = string.Format(URL_SET_FRIEND_FAVORITE, Setting.DINOSAUR_API_FRIEND_PATH, playerId, friendId, st);
            }
            catch(Exception e){
                DebugPlayMode.Log("SetFriendFavorite e:"+e);
                errorMsg = "SetFriendFavorite e:"+e;
            }

            DApiAccessResult msg = new DApiAccessResult();

            //3回実行する
            for (int i = 0; i < 3; i++)
            {
                if (url != null)
                {
                    DebugPlayMode.Log("SetFriendFavorite url:" + url);
                    DebugPlayMode.Log("SetFriendFavorite  length:" + url.Length);
                }
                else
                {
                    yield return null;
                }
                
                IEnumerator ie1 = UnityHttpRequestDownload(url);

                Coroutine procCor = StartCoroutine(ie1);

                yield return procCor;

                string dinosaurApiData = (string)ie1.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (dinosaurApiData.Length > 0)
                    {
                        JSONObject dinosaurApiDataOut = new JSONObject(dinosaurApiData);

                        int code = (int)dinosaurApiDataOut.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.FRIEND_PETITION_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }
                else
                {
                    //エラー発生の為、５秒間待つ
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);
            yield break;
        }

        #endregion
    }
}
