/*
 * Spawns and tracks a set of _Particle objects on a UI rect, copying its inspector settings into
 * each one. Enabling the object measures the rect and spawns _MaxParticles particles; disabling
 * destroys every tracked one, so each enable starts a fresh set. Particles call back into
 * PopPopCounter and read _Origin and _View, which this class keeps up to date.
 */
using UnityEngine;
using System.Collections;

public class _ParticleSystem : MonoBehaviour
{
	_Particle					_script;
	RectTransform				_recttransform;
	int							_poppop_counter;
	bool						_poppop;
	public	GameObject			_ParticleObject;
	public	GameObject			_AltParticleParent;
	public	Sprite[]			_ParticleSprite;
	public	Material			_ParticleMaterial;
	public	ArrayList			_PartyList = new ArrayList();
	public	Color				_ParticleColour;
	public	bool				_RandomAlpha;
	public	int					_MaxParticles;
	public	float				_Speed;
	public	bool				_RandomSpeed;
	public	Vector3				_Delta;
	public	float				_Throttle;
	public	Vector3				_Gravity;
	public	bool				_RandomGravity;
	public	float				_PingPongGravity;
	public	bool				_UseFullView;
	public	Vector2				_AreaOfFx;
	public	float				_SpriteResizer;
	public	float				_SpriteResizerMax;
	public	float				_Flicker;
	public	Vector3				_Rotate;
	public	bool				_RandomRotate;
	public	int					_PopPop;
	public	float				_RandomStart;
	public	bool				_ColourMixer;
	public	bool				_LockRed;
	public	bool				_LockGreen;
	public	bool				_LockBlue;
	public	bool				_NoRed;
	public	bool				_NoGreen;
	public	bool				_NoBlue;
	public	float				_Desaturate;
	public	bool				_RandomDesaturate;
	public	bool				_Burst;
	public	float				_FadeIn;
	public	float				_FadeOutDelay;
	public	float				_FadeOut;
	public	bool				_RandomFade;
	public	float				_Life;
	public	bool				_RandomLife;
	public	Vector2				_Origin;
	public	Vector2				_View;

	/// <summary>
	/// Returns -1 or +1 with even odds, since the int Random.Range excludes its upper bound.
	/// </summary>
	public int FlipFlop(){
		return Random.Range (0, 2) * 2 - 1;
	}

	void OnDisable()
	{
		DestroyParticles ();
	}

	void OnEnable () 
	{
		StartParticles();
	}

	void StartParticles ()
	{
		_poppop_counter	= _PopPop;
		_recttransform = gameObject.GetComponent < RectTransform > ();
		// _View is set here, before the spawned particles read it in their Start.
		_View = new Vector2(_recttransform.rect.width, _recttransform.rect.height);
		SpawnParticle (_MaxParticles);
	}

	public void DestroyParticles ()
	{
		for(int i = 0; i < _PartyList.Count; i++){

			GameObject _doomedParticle = (GameObject) _PartyList[i];
			Destroy(_doomedParticle);
		}

		_PartyList.Clear();
	}

	/// <summary>
	/// With _PopPop 3 the counter goes 3, 2, 1, 0, and the next call picks a new _Origin and resets
	/// to 3, so each origin serves four resets.
	/// </summary>
	public void PopPopCounter()
	{
		if (_poppop_counter > 0){
			_poppop_counter--;
		}else{
			_poppop_counter = _PopPop;
			GetNewOrigin();		
		}
	}

	/// <summary>
	/// Picks a random point inside the rect centred on 0 or, without full view, within plus or
	/// minus _AreaOfFx of the parent's local position, and stores it in _Origin.
	/// </summary>
	Vector2 GetNewOrigin ()
	{
		if (_UseFullView){
			_Origin	= new Vector2(Random.Range(-_View.x / 2, _View.x / 2),Random.Range(-_View.y / 2, _View.y / 2));
		}else{
			_Origin	= new Vector2(transform.parent.localPosition.x + Random.Range(-_AreaOfFx.x,_AreaOfFx.x),transform.parent.localPosition.y + Random.Range(-_AreaOfFx.y,_AreaOfFx.y));
		}
		return _Origin;
	}

	public void SpawnParticle (int _total) 
	{
		for(int i = 0 ; i < _total ; i++)
		{
			// Each spawn calls GetNewOrigin, so _Origin ends at the last spawn point; the
			// particle's own reset sets localPosition again in its Start.
			GameObject _agent = Instantiate(_ParticleObject, GetNewOrigin(),Quaternion.identity);
			// All settings are copied before Start runs on the particle, since Unity calls Start
			// only after this method returns; the particle takes them as its baselines there.
			_script													= _agent.GetComponent < _Particle > ();
			_script._randomalpha									= _RandomAlpha;
			_script._speed											= _Speed;
			_script._randomspeed										= _RandomSpeed;
			_script._throttle										= _Throttle;
			_script._life											= _Life;
			_script._randomlife										= _RandomLife;
			_script._burst											= _Burst;
			_script._fadein											= _FadeIn;
			_script._fadeout										= _FadeOut;
			_script._fadeoutdelay									= _FadeOutDelay;
			_script._randomfade										= _RandomFade;
			_script._gravity										= _Gravity;
			_script._pingponggravity								= _PingPongGravity;
			_script._randomgravity									= _RandomGravity;
			_script._sizer											= _SpriteResizer;
			_script._sizer_max										= _SpriteResizerMax;
			_script._aofx											= _AreaOfFx;
			_script._flicker										= _Flicker;
			_script._rotate											= _Rotate;
			_script._randomrotate									= _RandomRotate;
			_script._randomstart									= _RandomStart;
			_script._poppop_counter									= _PopPop;
			_script._colour_mixer									= _ColourMixer;
			_script._lock_red										= _LockRed;
			_script._lock_green										= _LockGreen;
			_script._lock_blue										= _LockBlue;
			_script._no_red											= _NoRed;
			_script._no_green										= _NoGreen;
			_script._no_blue										= _NoBlue;
			_script._desaturate										= _Desaturate;
			_script._randomdesaturate								= _RandomDesaturate;
			_script._use_full_view									= _UseFullView;
			_script._delta											= _Delta;
			// Picks any sprite index from 0 to Length - 1.
			_script.GetComponent < UnityEngine.UI.Image > ().sprite	= _ParticleSprite[Random.Range(0,_ParticleSprite.Length)];
			_script.GetComponent < UnityEngine.UI.Image > ().material	= _ParticleMaterial;
			_script ._particlecolor									=  _ParticleColour;
			if(_AltParticleParent != null)
			{
				// worldPositionStays true keeps the spawn position when reparenting.
				_agent.transform.SetParent(_AltParticleParent.transform, true);
			}
			else
			{
				_agent.transform.SetParent(this.transform, true);
			}
			_agent.SetActive(true);
			// Tracked so DestroyParticles can remove it; burst particles that destroy themselves
			// stay in the list until then.
			_PartyList.Add(_agent);
		}
	}
}
