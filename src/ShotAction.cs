/*
 * PlayMaker action that runs a data-driven attack script for its owner. A pattern is a list of
 * steps, each pairing a Shot (what to fire, how often), a Move and a duration, all looked up in
 * DataManager tables by index. OnEnter picks the pattern list and one pattern. OnUpdate moves the
 * owner, fires whenever the shot interval elapses and advances a step when its time runs out.
 * OnExit clears the per-run counters. Angles are kept in turns, where 1.0 is a full circle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

[ActionCategory("SonnaBanana")]
public class ShotAction : FsmStateAction
{
    public FsmOwnerDefault shotObject;
    /// <summary>
    /// -1 or less means none. Any other value replaces the next random pattern pick once and is
    /// then set back to -1.
    /// </summary>
    public FsmInt forceNextPatternNumber;
	/// <summary>
	/// Output: index of the pattern picked from the list, written on each pick but not for the
	/// bomb-triggered pattern.
	/// </summary>
	public FsmInt currentPatternNumber;

	private List<Pattern> _pattern;
	private float _timer;
	private float _shotTimer;
	
	private int time;
	/// <summary>
	/// Current aim in turns; angle1 is the second ring's aim for BIDIRECTIONALSPIRAL. Both restart
	/// at the step's shotAngle on every step change.
	/// </summary>
	private float angle;
	private float angle1;

    private int _patternNum;
    private int _sequenceNum;
	/// <summary>
	/// Decremented once per bullet to set its sortingOrder, so later bullets draw beneath earlier
	/// ones.
	/// </summary>
	private int _firedShotCount;

	private Pattern _currentPattern;
	private Shot _currentShot;
	private Move _currentMove;

	private GameObject _shotObject;
	private GameObject _shotFireObject;

    private bool alreadySpawn;

	private const float PI = 3.14159265f;

	public override void OnEnter() {
		_shotObject = base.Fsm.GetOwnerDefaultTarget(shotObject);
        // An Enemy with a pattern entry takes priority, and the list then holds only that pattern.
        // Otherwise the current stage's pattern list is used.
        if (_shotObject.GetComponent<Enemy>() != null && DataManager.instance.patterns[_shotObject.GetComponent<Enemy>().enemyPattern] != null) {
            Enemy enemy = _shotObject.GetComponent<Enemy>();
            _pattern = new List<Pattern>();
            _pattern.Add(DataManager.instance.patterns[enemy.enemyPattern]);
        } else if (DataManager.instance.stageInfo != null) {
            _pattern = DataManager.instance.stageInfo[DataManager.instance.currentStageID].pattern;
        } else {
            Debug.LogError("Pattern Not Found.");
            return;
        }
		if (_pattern != null && _pattern.Count > 0) {
            _patternNum = UnityEngine.Random.Range(0, _pattern.Count);
            if (forceNextPatternNumber.Value > -1) {
                _patternNum = forceNextPatternNumber.Value;
                forceNextPatternNumber.Value = -1;
            }
			currentPatternNumber.Value = _patternNum;
			_currentPattern = _pattern[_patternNum];
			// _sequenceNum is 0 here because OnExit zeroes it, so each entry starts at step 0.
			_currentShot = DataManager.instance.shot[_currentPattern.patternShot[_sequenceNum]];
			_currentMove = DataManager.instance.move[_currentPattern.patternMove[_sequenceNum]];
			angle = _currentShot.shotAngle;
			angle1 = _currentShot.shotAngle;
		}
		else {
			Debug.LogError("Pattern is not initialized. _pattern.Count : " + _pattern?.Count);
		}

		// Cached once in the shared DataManager; spawned bullets and enemies are parented under
		// it.
		if (DataManager.instance.shootingScene == null) {
			DataManager.instance.shootingScene = GameObject.Find("ShootingScene").transform;
		}
	}

	/// <summary>
	/// _pattern, _currentPattern, _patternNum and alreadySpawn keep their values across exit.
	/// </summary>
	public override void OnExit() {
	    time = 0;
	    _timer = 0;
	    _shotTimer = 0;
	    angle = 0;
	    angle1 = 0;

	    _sequenceNum = 0;
	    _firedShotCount = 0;

	    _currentShot = null;
	    _currentMove = null;
	}

    public override void OnUpdate() {
        _timer += Time.deltaTime;
		_shotTimer += Time.deltaTime;

		if (_currentShot == null || _currentMove == null) {
			return;
		}
		// The step duration doubles as the move parameter: iTween time for MOVETOPOINT, lerp
		// factor for MOVETOPLAYER.
		Move(_currentMove, _shotObject, _currentPattern.patternTime[_sequenceNum]);

		// Targeted shots re-aim at the player each frame, overwriting spiral rotation; others keep
		// angle as Shoot last left it.
		if (_currentShot.isTarget) {
			angle = GetMyShipAngle(_shotObject.transform.position.x, _shotObject.transform.position.y);
		}
		// _shotTimer is zeroed whenever the type isn't NOSHOT, even if an enemy spawn was skipped.
		// Under NOSHOT it keeps growing, so a following shot step fires on its first frame.
		if (_shotTimer >= _currentShot.interval) {
            if (_currentShot.shotType != SHOT_TYPE.NOSHOT) {
                if (_currentShot.shotFire == SHOT_FIRE.BULLET) {
                    _shotFireObject = DataManager.instance.bulletPrefab;
                    SoundManager.instance.Play("shot00", false, false, 1);
                    Shoot(DataManager.instance.bullet[_currentShot.shotBullet], _currentShot, _shotObject, _shotFireObject);
                }
                else if (_currentShot.shotFire == SHOT_FIRE.ENEMY && alreadySpawn.Equals(false)) {
                    _shotFireObject = DataManager.instance.enemyPrefab;
                    CreateEnemy(DataManager.instance.enemy[_currentShot.shotEnemy], _shotFireObject, _shotObject.transform);
                    alreadySpawn = true;    // 이미 소환했는지?
                }
                _shotTimer = 0;
            }
		}

		if (_timer >= _currentPattern.patternTime[_sequenceNum]) {
            alreadySpawn = false;    // 이미 소환했는지?
            // With the bomb charge full, a non-Enemy shooter and no god version, switch to
            // patternMad. Raising maxBombCount to int.MaxValue keeps this branch from recurring.
            // _pattern is untouched, so the next wrap picks a normal pattern again.
            if (ButtonBombCharger.instance.currentBombCount >= ButtonBombCharger.instance.maxBombCount && _shotObject.GetComponent<Enemy>() == null && !DataManager.instance.isGodVersion) {
                ButtonBombCharger.instance.maxBombCount = int.MaxValue;
                _sequenceNum = 0;
                _timer = 0;
                _currentPattern = DataManager.instance.patterns["patternMad"];
                _currentShot = DataManager.instance.shot[_currentPattern.patternShot[_sequenceNum]];
                _currentMove = DataManager.instance.move[_currentPattern.patternMove[_sequenceNum]];
                angle = _currentShot.shotAngle;
                angle1 = _currentShot.shotAngle;
            }
			else if (_sequenceNum >= _currentPattern.patternShot.Count - 1) {
				_sequenceNum = 0;
	            _timer = 0;

                _patternNum = UnityEngine.Random.Range(0, _pattern.Count);
                if (forceNextPatternNumber.Value > -1) {
                    _patternNum = forceNextPatternNumber.Value;
                    forceNextPatternNumber.Value = -1;
                }
				currentPatternNumber.Value = _patternNum;
	            _currentPattern = _pattern[_patternNum];
				_currentShot = DataManager.instance.shot[_currentPattern.patternShot[_sequenceNum]];
	            _currentMove = DataManager.instance.move[_currentPattern.patternMove[_sequenceNum]];
				angle = _currentShot.shotAngle;
	            angle1 = _currentShot.shotAngle;
            }
			else {
				// Next step of the same pattern; only this path clears _firedShotCount.
				_sequenceNum++;
				_currentShot = DataManager.instance.shot[_currentPattern.patternShot[_sequenceNum]];
				_currentMove = DataManager.instance.move[_currentPattern.patternMove[_sequenceNum]];
				angle = _currentShot.shotAngle;
	            angle1 = _currentShot.shotAngle;

				_timer = 0;
				_firedShotCount = 0;
			}

	    }
    }

	/// <summary>
	/// Fires one volley of the shot's type. Rotating types add their rate to angle per volley and
	/// wrap it into [0, 1), e.g. 0.95 + 0.1 gives 0.05 and -0.02 gives 0.98.
	/// </summary>
	public void Shoot(Bullet bullet, Shot shot, GameObject shotObject, GameObject shotTargetObject) {
		switch (shot.shotType) {
			case SHOT_TYPE.NOSHOT:
				break;
			case SHOT_TYPE.DIRECTIONAL:
				// A single bullet: ShootNway with count 1 ignores angleRange.
				ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle, shot.angleRange, shot.shotSpeed, 1, shot.bulletAngleRate, shot.bulletSpeedRate);
				break;
			case SHOT_TYPE.SPIRAL:
			case SHOT_TYPE.MULTIPLESPIRAL:
			case SHOT_TYPE.INTERVALMULTIPLESPIRAL:
				// shotCount bullets 1/shotCount turns apart; e.g. 4 from 0.1 go to 0.1, 0.35, 0.6,
				// 0.85.
				for (int i = 0; i < shot.shotCount; i++) {
					CreateShot(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle + (float)i / (float)shot.shotCount, shot.bulletAngleRate, shot.shotSpeed, shot.bulletSpeedRate);
				}
				angle += shot.shotAngleRate;
				angle -= Mathf.Floor(angle);
				break;
			case SHOT_TYPE.BIDIRECTIONALSPIRAL:
				// Two rings per volley from angle and angle1, each with its own rate; rates of
				// opposite sign turn them opposite ways.
				for (int i = 0; i < shot.shotCount; i++) {
					CreateShot(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle + (float)i / (float)shot.shotCount, shot.bulletAngleRate, shot.shotSpeed, shot.bulletSpeedRate);
					CreateShot(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle1 + (float)i / (float)shot.shotCount, shot.bulletAngleRate, shot.shotSpeed, shot.bulletSpeedRate);
				}
				angle += shot.shotAngleRate;
				angle1 += shot.shotAngleRate1;

				angle -= Mathf.Floor(angle);
				angle1 -= Mathf.Floor(angle1);
				break;
			case SHOT_TYPE.NWAY:
				ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle, shot.angleRange, shot.shotSpeed, shot.shotCount, shot.bulletAngleRate, shot.bulletSpeedRate);
				break;
			case SHOT_TYPE.RANDOMNWAY:
				// The fan's centre shifts randomly by up to half of angleRange either side.
				ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle + UnityEngine.Random.Range(-shot.angleRange * 0.5F, shot.angleRange * 0.5F), shot.angleRange, shot.shotSpeed, shot.shotCount, shot.bulletAngleRate, shot.bulletSpeedRate);
				break;
			case SHOT_TYPE.ROLLINGNWAY:
				// groupCount fans spaced evenly around the circle, rotating together.
				for (int i = 0; i < shot.groupCount; i++) {
					ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle + (float)i / (float)shot.groupCount, shot.angleRange, shot.shotSpeed, shot.shotCount, shot.bulletAngleRate, shot.bulletSpeedRate);
				}
				angle += shot.shotAngleRate;
				angle -= Mathf.Floor(angle);
				break;
			case SHOT_TYPE.WAVINGNWAY:
				// The centre swings by waveAngleRate × sin(π·t / (cycle·0.02)), t being the step
				// timer; a full swing takes 2·cycle·0.02 seconds, e.g. 2 s for cycle 50.
				ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle + shot.waveAngleRate * Mathf.Sin(PI * (_timer / (shot.cycle * 0.02f))), shot.angleRange, shot.shotSpeed, shot.shotCount, shot.bulletAngleRate, shot.bulletSpeedRate);
				break;
			case SHOT_TYPE.SPREAD:
				// groupCount identical fans, each faster by another groupSpeed, with per-bullet
				// rates set to 0.
				for (int i = 0; i < shot.groupCount; i++) {
					ShootNway(bullet, shot.shotFire, shotTargetObject, shotObject.transform, angle, shot.angleRange, shot.shotSpeed + shot.groupSpeed * i, shot.shotCount, 0, 0);
				}
				break;
			case SHOT_TYPE.OVERTAKING:
				break;
		}
	}

    public void Move(Move move, GameObject moveObject, float interval) {
		switch (move.moveType) {
			case MOVE_TYPE.MOVETOPOINT:
				iTween.MoveUpdate(moveObject, new Vector3(move.moveX, move.moveY, moveObject.transform.position.z), interval);
				break;
			case MOVE_TYPE.MOVETOPLAYER:
				// Each frame covers deltaTime×interval of the remaining gap, slowing near the
				// player and stopping inside move.distance.
				if (Vector3.Distance(moveObject.transform.position, DataManager.instance.playerObject.transform.position) > move.distance) {
					moveObject.transform.position = Vector3.Lerp(moveObject.transform.position, DataManager.instance.playerObject.transform.position, Time.deltaTime * interval);
				}
				break;
			case MOVE_TYPE.MOVETOBOSS:
				moveObject.transform.position = DataManager.instance.bossObject.transform.position;
				break;
			case MOVE_TYPE.WAIT:
				break;
			// Returns the shooter to the pool with its local transform kept, disables it and
			// finishes the action.
			case MOVE_TYPE.REMOVE:
				moveObject.transform.SetParent(DataManager.instance.poolManager, false);
				moveObject.SetActive(false);
                Finish();
				break;
		}
    }

	/// <summary>
	/// Rings count bullets 1/count turns apart from angle, like Shoot's spiral case but without
	/// rotating angle.
	/// </summary>
	public void Spiral(Bullet bullet, SHOT_FIRE shotFire, GameObject shot, Transform shotSpawn, float angle, float angle_rate, float speed, int count, float bullet_angle_rate, float bullet_speed_rate) {
		for (int i = 0; i < count; i++) {
			CreateShot(bullet, shotFire, shot, shotSpawn, angle + (float)i / (float)count, bullet_angle_rate, speed, bullet_speed_rate);
		}
	}
	/// <summary>
	/// Spreads count bullets across angle_range centred on angle, offset = angle_range ×
	/// (i/(count−1) − 0.5). E.g. count 3, range 0.25 gives −0.125, 0, +0.125. Zero or fewer fires
	/// none.
	/// </summary>
	public void ShootNway(Bullet bullet, SHOT_FIRE shotFire, GameObject shot, Transform shotSpawn, float angle, float angle_range, float speed, int count, float angle_rate = 0, float speed_rate = 0) {
		if (count > 1) {
			for (int i = 0; i < count; i++) {
				CreateShot(bullet, shotFire, shot, shotSpawn, angle + angle_range * ((float)i / (float)(count - 1) - 0.5F), angle_rate, speed, speed_rate);
			}
		}
		else if (count == 1) {
			CreateShot(bullet, shotFire, shot, shotSpawn, angle, angle_rate, speed, speed_rate);
		}
	}

    /// <summary>
    /// Reuses the first Bullet under poolManager, inactive ones included, or instantiates
    /// shotObject. It then reparents the bullet and copies the Bullet data in. Only BULLET fire
    /// produces anything.
    /// </summary>
    public void CreateShot(Bullet bullet, SHOT_FIRE shotFire, GameObject shotObject, Transform shotSpawn, float angle, float angle_rate, float speed, float speed_rate) {
        var currentObject = DataManager.instance.poolManager.GetComponentInChildren<Bullet>(true);
		if (shotFire.Equals(SHOT_FIRE.BULLET)) {
            if (currentObject != null) {
                var t = currentObject.transform;
                t.position = shotSpawn.position;
                t.localScale = new Vector3(1, 1, 1);
                t.gameObject.SetActive(true);
            }
            else {
                // A fresh instance takes the spawn's rotation and the prefab's name; a pooled one
                // keeps its old rotation.
                var go = UnityEngine.Object.Instantiate(shotObject, shotSpawn.position, shotSpawn.rotation);
                go.name = shotObject.name;
                currentObject = go.gameObject.GetComponent<Bullet>();
            }
			DataManager.instance.firedBulletCount += 1;
            // worldPositionStays keeps the spawn position while moving under the scene.
            currentObject.transform.SetParent(DataManager.instance.shootingScene, true);
            currentObject.transform.localScale = new Vector3(bullet.bulletSizeX, bullet.bulletSizeY, 1);
            currentObject.bulletID = bullet.bulletID;
            currentObject.bulletProperty = bullet.bulletProperty;
			var sr = currentObject.gameObject.GetComponent<SpriteRenderer>();
			sr.sprite = bullet.bulletImage;
            // Post-decrement: first bullet gets 0, the next −1, and so on.
            sr.sortingOrder = _firedShotCount--;
            currentObject.bulletSpeed = speed;
			currentObject.bulletSpeedRate = speed_rate;
			currentObject.bulletAngle = angle;
			currentObject.bulletAngleRate = angle_rate;
            currentObject.gameObject.tag = "EnemyBullet";
		}
    }

	/// <summary>
	/// Same pooling as CreateShot for Enemy objects, then enables the enemy's FSM and sends it
	/// "move". With enemyPattern copied in, a ShotAction on that enemy can take the Enemy branch of
	/// OnEnter.
	/// </summary>
	public void CreateEnemy(Enemy enemy, GameObject shotObject, Transform shotSpawn) {
        var currentObject = DataManager.instance.poolManager.GetComponentInChildren<Enemy>(true);
        Transform t = null;
        if (currentObject != null) {
            t = currentObject.transform;
            t.position = shotSpawn.position;
            t.localScale = new Vector3(1, 1, 1);
            t.gameObject.SetActive(true);
        }
        else {
            var go = UnityEngine.Object.Instantiate(shotObject, shotSpawn.position, shotSpawn.rotation);
            go.name = shotObject.name;
            currentObject = go.gameObject.GetComponent<Enemy>();
        }
		var sr = currentObject.gameObject.GetComponent<SpriteRenderer>();
		sr.sprite = enemy.enemySprite;
        currentObject.transform.SetParent(DataManager.instance.shootingScene, true);
        currentObject.transform.localScale = Vector3.one;
        currentObject.enemyPattern = enemy.enemyPattern;
        var enemyFSM = currentObject.transform.GetComponent<PlayMakerFSM>();
        enemyFSM.enabled = true;
        enemyFSM.Fsm.Event("move");
	}
    
    /// <summary>
    /// Direction to the player in turns, −0.5 to 0.5; e.g. a player directly left gives atan2(0,
    /// −1)/2π = 0.5.
    /// </summary>
    public float GetMyShipAngle(float x, float y) {
        Vector3 to = DataManager.instance.playerObject.transform.position;
        return Mathf.Atan2(to.y - y, to.x - x) / PI / 2;
    }
}
