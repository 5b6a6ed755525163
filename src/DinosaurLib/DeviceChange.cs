using System;

namespace DinosaurLib {
/// <summary>
/// 端末引継ぎコードデータ
/// </summary>
[Serializable]
public class DeviceChangeCodeData {
    public DeviceChangeCodeData() {

    }
    /// <summary>
    /// 引継ぎコード
    /// </summary>
    public string continueId {
        get;
        set;
    }
        
    public DateTime continueDate {
        get;
        set;
    }

}
/// <summary>
/// 端末引継ぎ取得データ
/// </summary>
[Serializable]
public class DeviceChangeData {
    public DeviceChangeData() {

    }
    /// <summary>
    /// ステータス
    /// 0…未所属
    /// 1…仮所属
    /// 2…所属
    /// </summary>
    public int status {
        get;
        set;
    }
        
    /// <summary>
    /// ニックネーム
    /// </summary>
    public string nickName {
        get;
        set;
    }
        
    /// <summary>
    /// 合計経験値
    /// </summary>
    public int totalExp {
        get;
        set;
    }
        
    /// <summary>
    /// UID
    /// </summary>
    public int uid {
        get;
        set;
    }

    /// <summary>
    /// トークン
    /// </summary>
    public string token {
        get;
        set;
    }

}
}
