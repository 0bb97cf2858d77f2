/*
 * Moves, fades and recycles one UI image particle whose settings a _ParticleSystem copies in
 * before Start. Start keeps those values as baselines in the *set fields, and ResetParticle
 * re-rolls position, colour, speed, gravity, rotation, size and timers from them on each recycle.
 * FixedUpdate waits out a start delay, then moves, rotates, fades and ages the particle; when life
 * or fade-out ends, a burst particle destroys itself and any other resets. All timers count fixed
 * steps, not seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class _Particle : MonoBehaviour
{
	/// <summary>
	/// Random variants pick from 0.5x to 1.5x of the baseline, so a speed of 10 becomes 5 to 15.
	/// </summary>
	private const float		_rndhi		= 1.5f;
	private const float		_rndlo		= 0.5f;
	private const float		_fademod	= 0.01f;
	public	Sprite			_sprite;
	public	GameObject		_parent;
	Image					_image;
	public	Vector2			_aofx;
	public	bool			_use_full_view;
	private	Vector2			_view;
	public	bool			_randomalpha;
	public	bool			_burst;
	public	float			_randomstart;
	public	int				_poppop_counter;
	private	bool			_poppop;
	private float			_ticktock;
	public	float			_fadein;
	public	float			_fadeout;
	public	float			_fadeoutdelay;
	public	bool			_randomfade;
	private float			_fadeoutset;
	private	float			_fadeinset;
	private	float			_fadeoutdelayset;
	private	Color			_colour;
	private	Color			_colourset;
	public	Color			_particlecolor;
	public	float			_speed;
	public	bool			_randomspeed;
	public	float			_throttle;
	private float			_speedset;
	public	Vector3			_delta;
	private bool			_deltaset;
	public	float			_life;
	public	bool			_randomlife;
	private	float			_lifeset;
	public	Vector3			_gravity;
	public	bool			_randomgravity;
	public	float			_pingponggravity;
	private	float			_pingponggravityset;
	private	Vector3			_gravityset;
	public	float			_sizer;
	public	float			_sizer_max;
	public	Vector3			_rotate;
	public	bool			_randomrotate;
	private Vector3			_rotateset;
	public	float			_flicker;
	private float			_flickerset;
	private	int				_flickermod;
	private	Color			_flickercolour;
	public	bool			_colour_mixer;
	public	bool			_lock_red;
	public	bool			_lock_green;
	public	bool			_lock_blue;
	public	bool			_no_red;
	public	bool			_no_green;
	public	bool			_no_blue;
	public	float			_desaturate;
	public	bool			_randomdesaturate;
	private	float			_desaturateset;

	void Start()
	{
		_view				= _parent.GetComponent < _ParticleSystem > ()._View;
		_image				= GetComponent < Image > ();
		_image.SetNativeSize();

		if (_poppop_counter > 0){		_poppop = true;											}
		// A non-zero _delta stays a fixed direction; a zero one is re-rolled to a random direction
		// on every reset.
		if (_delta != new Vector3(0,0,0)){	_deltaset = true;										}

		_lifeset			= _life;
		_fadeoutset			= _fadeout;
		_fadeinset			= _fadein;
		_fadeoutdelayset	= _fadeoutdelay;
		_speedset			= _speed;
		// Only half the configured gravity becomes the baseline.
		_gravityset			= _gravity * 0.5f;
		_rotateset			= _rotate;
		_desaturateset		= _desaturate;
		_pingponggravityset	= _pingponggravity;
		_flickerset			= _flicker;
		_flickermod			= -1;
		ResetParticle();
	}

	void ResetParticle()
	{
		// With _randomstart 100 a non-burst particle waits 5 to 100 steps; burst particles start
		// at once.
		if(_burst){ _ticktock = 0;																		}
		else{		_ticktock = Random.Range(_randomstart * 0.05f, _randomstart);						}

		if(_randomlife){	_life = Random.Range(_lifeset * _rndlo, _lifeset * _rndhi);					}
		else{				_life = _lifeset;															}

		_colourset			= _particlecolor;

		if(_randomalpha) _colourset.a = Random.Range(1.0f,0.0f);

		if(_no_red) _colourset.r = 0;
		if(_no_green) _colourset.g = 0;
		if(_no_blue) _colourset.b = 0;

		// A locked channel keeps its _particlecolor value; with the mixer on, every channel
		// neither locked nor zeroed gets a random value.
		if(_colour_mixer)
		{
			if(!_lock_red && !_no_red)		_colourset.r = Random.Range(0.0f,1.0f);
			if(!_lock_green && !_no_green)	_colourset.g = Random.Range(0.0f,1.0f);
			if(!_lock_blue && !_no_blue)	_colourset.b = Random.Range(0.0f,1.0f);
		}

		if (_desaturate > 0){
			Color c			= _colourset;
			// Blends each channel toward a weighted grey: red (1,0,0) at 0.5 gives avg 0.3 and
			// (0.65, 0.15, 0.15).
			float avg		= 0.3f * _colourset.r + 0.6f * _colourset.g + 0.1f * _colourset.b;
			if (_randomdesaturate) {
				_desaturate	= Random.Range(_desaturateset * _rndlo, _desaturateset * _rndhi);			}
			else{
				_desaturate	= _desaturateset;															}
			_colourset 		= new Color(
								c.r + _desaturate * (avg - c.r),
								c.g + _desaturate * (avg - c.g),
								c.b + _desaturate * (avg - c.b),
								_colourset.a
							  );
		}

		// Fully transparent during the start delay, as FixedUpdate sets _image.color only once
		// _ticktock reaches 0.
		_image.color		= new Color (
								_colourset.r,
								_colourset.g,
								_colourset.b,
								0
							  );

		_colour				= _colourset;
		_fadein				= _fadeinset;
		if(_randomfade){
			_fadeout		= Random.Range(_fadeoutset * _rndlo, _fadeoutset * _rndhi);					}
		else{
			_fadeout		= _fadeoutset;																}
		_fadeoutdelay		= _fadeoutdelayset;

		if (_fadein > 0	){
			_colour.a		= 0;																		}

		if(_flickerset > 0)
		{
			_flicker		= _flickerset;
			// Multiplying a Color scales alpha too; _flickermod starts at random as -1 or +1.
			_flickercolour	= _colour * 0.25f;
			_flickermod		= Random.Range(0, 2) * 2 - 1;
		}

		if (!_poppop) {
			if (_use_full_view)	{
				float _xPos		= Random.Range(-(_view.x / 2), (_view.x / 2));
				float _yPos		= Random.Range(-(_view.y / 2), (_view.y / 2));
				transform.localPosition = new Vector2(_xPos, _yPos);
			}
			else {
				transform.localPosition = new Vector2(transform.parent.localPosition.x + Random.Range(-_aofx.x,_aofx.x),transform.parent.localPosition.y + Random.Range(-_aofx.y,_aofx.y));
			}
		} else {
			// Pop-pop particles all take the system's current _Origin, which PopPopCounter moves
			// only when its shared counter runs out.
			_parent.GetComponent < _ParticleSystem > ().PopPopCounter();
			transform.localPosition = _parent.GetComponent < _ParticleSystem > ()._Origin;
		}
		if(_randomspeed)
		{	_speed			= Random.Range(_speedset * _rndlo, _speedset * _rndhi);						}
		else
		{	_speed			= _speedset;																}
		if(!_deltaset)
		{	_delta			= new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f),0);				}
		if(_randomgravity)
		{	_gravity		= new Vector3(Random.Range(_gravityset.x * _rndlo, _gravityset.x * _rndhi),Random.Range(_gravityset.y * _rndlo,_gravityset.y * _rndhi),0);		}
		else
		{	_gravity		= _gravityset;																}
		if(_randomrotate)
		{	_rotate 		= new Vector3(Random.Range(_rotateset.x * _rndlo, _rotateset.x * _rndhi),Random.Range(_rotateset.y * _rndlo,_rotateset.y * _rndhi),Random.Range(_rotateset.z * _rndlo,_rotateset.z * _rndhi));		}
		else
		{	_rotate			= _rotateset;																}
		_rotate				*= Random.Range(0, 2) * 2 - 1;

		// Only the default of 1 sits in the if; the scale roll runs on every reset, so with both
		// sizes at 0 the scale is 0 to 1.
		if(_sizer_max == 0){
			_sizer_max = 1;																				}
			float _sizer_set 	= Random.Range(_sizer,_sizer_max);
			gameObject.transform.localScale = new Vector3(_sizer_set,_sizer_set,1);
	}

	void FixedUpdate()
	{
		bool _kill = false;

		if(_ticktock > 0){
			_ticktock -= 1;																				}
		else{
			if (_throttle != 0){
				_speed += _throttle;																	}
			// Gravity grows 5% per step before use, about 2.65 times its reset value after 20
			// steps; this moves world position while resets set localPosition.
			transform.position			+= ((_speed * _delta) + (_gravity = _gravity * 1.05f)) * Time.deltaTime;
			transform.Rotate(_rotate.x * Time.deltaTime,_rotate.y * Time.deltaTime,_rotate.z * Time.deltaTime);

			// Fade-in runs until alpha is within 0.01 of its target, then the delay counts down,
			// then fade-out runs until alpha is 0.01 or less, which kills the particle.
			if(_fadein > 0){
				if(Mathf.Abs(_colourset.a - _colour.a) > _fademod)
				{	_colour.a = Mathf.Lerp(_colour.a,_colourset.a,_fadein * Time.deltaTime);			}
				else
				{	_fadein = 0;																		}
			} else if(_fadeoutdelay > 0){
				_fadeoutdelay -= 1;																	} else if(_fadeout > 0){
				if(_colour.a > _fademod)
				{	_colour.a = Mathf.Lerp(_colour.a,0,_fadeout * Time.deltaTime);						}
				else
				{	_kill = true;																		}
			}

			// A life of 50 ends after 50 steps; 0 or less sets no life limit.
			if(_life > 0){
				_life -= 1;
				if(_life < 1)
				{	_kill = true;																		}
			}

			if (_kill){
				if(_burst)
				{	Destroy(gameObject);																}
				else
				{	ResetParticle();																	}
			}

			// With a setting of 3, every fourth step reverses gravity and direction and restores
			// baseline speed; the flipped _gravityset also applies to later resets.
			if (_pingponggravityset != 0){
				if (_pingponggravity > 0)
				{	_pingponggravity -= 1;																}
				else
				{
					_pingponggravity = _pingponggravityset;
					_gravityset = -_gravityset;
					_gravity = _gravityset;
					_delta = -_delta;
					_speed = _speedset;
				}
			}

			// Each time the counter runs out, _flickermod toggles between the normal colour (-1)
			// and the quarter-strength flicker colour.
			if (_flicker > 0){
				_flicker--;
				if(_flicker < 1)
				{
					_flicker = _flickerset;
					_flickermod = -_flickermod;
				}
			}

			if(_flickermod == -1)
			{	_image.color		= _colour;															}
			else
			{	_image.color		= _flickercolour;													}
		}
	}
}
