// Stand-in for the SpriteStudio player (SsSprite and its animation asset). Nothing is drawn, but
// the player keeps time as the real one does: while playing, each frame of the engine advances the
// animation frame, a play ends past _endAnimeFrame, and once PlayCount plays are done (0 = loop
// for ever) the player stops and calls AnimationFinished (and destroys its object if
// DestroyAtEnd). The enums and interfaces of the player are in src (Define.cs, SsSource.cs...).
using UnityEngine;

/// An animation asset (Resources.Load(path, typeof(SsAnimation))): a blank one holds no parts.
public class SsAnimation : ScriptableObject
{
}

public class SsSprite : MonoBehaviour
{
	/// Animation frames played per second.
	const float FramesPerSecond = 30f;

	public delegate void AnimationCallback(SsSprite sprite);

	public AnimationCallback AnimationFinished;
	public float _animeFrame;
	public int _startAnimeFrame;
	public int _endAnimeFrame;
	/// Plays before the animation ends; 0 loops for ever.
	public int PlayCount;
	public bool hFlip;
	public bool DestroyAtEnd;

	SsAnimation _animation;
	bool _playing = true;
	int _playedCount;

	public SsAnimation Animation
	{
		get { return _animation; }
		set
		{
			_animation = value;
			ResetAnimationStatus();
		}
	}

	public float AnimFrame
	{
		get { return _animeFrame; }
		set { _animeFrame = value; }
	}

	public void Play() { _playing = true; }

	public void Pause() { _playing = false; }

	public bool IsPlaying() { return _playing; }

	/// Rewinds to the start frame and forgets the plays done.
	public void ResetAnimationStatus()
	{
		_animeFrame = _startAnimeFrame;
		_playedCount = 0;
	}

	void Update()
	{
		if (!_playing) return;
		_animeFrame += Time.deltaTime * FramesPerSecond;
		if (_animeFrame < _endAnimeFrame + 1) return;
		_playedCount++;
		if (PlayCount > 0 && _playedCount >= PlayCount)
		{
			_animeFrame = _endAnimeFrame;
			_playing = false;
			if (AnimationFinished != null) AnimationFinished(this);
			if (DestroyAtEnd) Destroy(gameObject);
			return;
		}
		_animeFrame = _startAnimeFrame;
	}
}
