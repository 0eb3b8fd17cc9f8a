/*
 * Plays a flip-book animation that steps a UISprite through every sprite in its atlas, in atlas
 * order, over _duration seconds. Play checks the sprite and the atlas, shows the first frame and
 * starts the timing. Update advances one frame per interval, wraps around when looping, and
 * otherwise stops after the last frame, destroying the object if requested.
 */
using AdvancedInspector;
using UnityEngine;

/**
 * This class implements a simple animation with a list of atlas sprites. 
 * 
 * */
[RequireComponent(typeof(UISprite))]
[AdvancedInspector]
public class MyAnimation : MonoBehaviour {

    [SerializeField]
    [Inspect]
	private float _duration;

    [Inspect]
    [SerializeField]
	private bool _loop;

    [SerializeField]
    [Inspect]
	private bool _destroyOnFinished;

	
	// Current image iteration
	private int _imageIndex;
	private float _timeBetweenFrames;
	private float _currentFrameTime;
	
	// sprite atlas.
	private UIAtlas _atlas;
	private UISprite _sprite;
	
	private bool _isPlaying;

    public void Play()
    {	
		_sprite = GetComponent<UISprite>();
		
		if( _sprite == null ){
			Debug.LogError( name + ": UISprite is missing." );
			return;
		}
		
		_atlas = _sprite.atlas;
		
		if( _atlas == null ){
			Debug.LogError( name + ": animation atlas is null." );
			return;
		}
	
		if( _atlas.spriteList.Count == 0 ){
			Debug.LogError( name + ": animation atlas has no sprites." );
			return;
		}
		
	
		_sprite.spriteName = _atlas.spriteList[0].name;
		
		gameObject.SetActive (true);
		
		// No need to update sprites if image atlas contains only one sprite.
		if( _atlas.spriteList.Count == 1 ){
			return;
		}
		
		_imageIndex = 0;
		// _duration covers the gaps between frames. With 5 sprites and 2 s each interval is 0.5 s,
		// and the last frame appears at 2 s.
		_timeBetweenFrames = _duration / (_atlas.spriteList.Count - 1);
		_currentFrameTime = 0;
		
		_isPlaying = true;
	
	}
	
	void Update(){
		
		if( !_isPlaying ){
			return;
		}
		
		_currentFrameTime += Time.deltaTime;
				
		if( _currentFrameTime >= _timeBetweenFrames ){
			
			// Resetting to 0 rather than subtracting the interval drops any overshoot, so at low
			// frame rates each frame lasts a little longer than the interval.
			_currentFrameTime = 0;
			_imageIndex++;
			
			if( _loop ){
				_imageIndex %= _atlas.spriteList.Count;
			}	
			
			// Without looping, the index reaches Count one interval after the last frame appeared,
			// so the last frame stays visible that long before playback stops.
			if( _imageIndex < _atlas.spriteList.Count ){
				_sprite.spriteName = _atlas.spriteList[_imageIndex].name;
			}else{
				_isPlaying = false;	
				if( _destroyOnFinished ){
					Destroy( gameObject );
				}
			}
			
		}
		
	}

}
