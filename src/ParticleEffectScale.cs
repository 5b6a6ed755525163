/*
 * Resizes the particle systems on this object and its children: SetScale multiplies their current
 * start size, SetStartSize sets an absolute size, and Start records this object's own initial
 * start size.
 */
using UnityEngine;

public class ParticleEffectScale : MonoBehaviour {

	//	パーティクルエフェクトの初期サイズ
	[SerializeField]
	private	float	startSize = 0;
	public void SetScale( float scale ){

		// Scaling compounds on the current size, so SetScale(2) called twice gives 4 times the
		// original; nowScale only stores the last factor passed.
		nowScale = scale;

		//	大きさ変更
		ParticleSystem ps = this.gameObject.GetComponent<ParticleSystem>();
		if( ps != null ){
			ps.startSize = ps.startSize * scale;
		}
		
		//	すべてのパーティクルの大きさ変更
		ParticleSystem[] psChilds = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		if( psChilds != null ){
			for( int i = 0; i < psChilds.Length; ++i ){
				// GetComponentsInChildren includes this object's own system, so it is skipped here
				// to avoid scaling it twice.
				if( psChilds[i] == ps ) continue;
				psChilds[i].startSize = psChilds[i].startSize * scale;
			}
		}
	}

	/// <summary>
	/// サイズを初期化する
	/// </summary>
	public void SetStartSize( float size, bool child = false ){
		
		//	サイズを変更
		ParticleSystem ps = this.gameObject.GetComponent<ParticleSystem>();
		if( ps != null ){
			ps.startSize = size;
		}
		
		//	すべてのパーティクルのサイズを変更
		ParticleSystem[] psChilds = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		if( psChilds != null && child ){
			for( int i = 0; i < psChilds.Length; ++i ){
				psChilds[i].startSize = size;
			}
		}
	}

	//	現在のパーティクルのスケール
	[SerializeField]
	private	float	nowScale = 0;

	private void Start(){
		
		ParticleSystem ps = this.gameObject.GetComponent<ParticleSystem>();
		if( ps != null ){
			startSize = ps.startSize;
		}
	}
}
