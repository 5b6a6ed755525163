/*
 * Plain classes that LitJson fills from a "me" response: the user's id and a page of friends with
 * name, picture url and a paging link. GetMyFacebookData maps a JSON string straight onto MyData.
 */
using UnityEngine;
using LitJson;

public class FacebookJsonParser {
	
	/// ME
	public class MyData {
		public string id;
		public FriendData friends;
	}
	
	/// 친구 내역
	public class FriendItemData {
		public string id;
		public string name;
		public PictureData picture;
	}
	
	/// 친구 
	public class FriendData {
		public FriendItemData[] data;
		public PagingData paging;
	}
	
	/// 페이징 
	public class PagingData {
		public string next;
	}
	
	/// 사진 
	public class PictureData {
		public PictureItemData data;
	}
	
	/// 사진 내역 
	public class PictureItemData {
		public string url;
		public bool is_silhouette;
	}
	
	/// 나의 Facebook Data Get
	public static MyData GetMyFacebookData( string jsonData) {
		return JsonMapper.ToObject<MyData>(jsonData);
	}
}
