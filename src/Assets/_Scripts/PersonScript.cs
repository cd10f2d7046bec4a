/*
 * Pooled crowd characters that pick a random idle or wandering action and choose again each time a
 * countdown runs out. InitPool fills a static pool of hidden instances, GetInstance moves one from
 * pool to actives, and HideUI or Cleanup move them back, while DestroyPool destroys whatever is
 * pooled. After taking an instance, a caller uses SetAiPattern to place it at a random start
 * point, and that calls Move, which sets moveCounter; Update counts it down and calls Move again
 * once it goes negative, while FixedUpdate advances the TweenHandler that carries runs and walks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PersonScript : MonoBehaviour {
	public const int POOL_SIZE = 48;
	
	/// <summary>
	/// Hidden instances waiting for reuse, shared by every PersonScript; InitPool must run first,
	/// since GetInstance and HideUI use it without a null check.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Instances handed out by GetInstance and not yet returned through HideUI or Cleanup.
	/// </summary>
	public static ArrayList actives;
	
	public const int AI_TIMEOUT = 20;
	
	public const int AI_PATTERN_IDLE_1 = 0;
	public const int AI_PATTERN_IDLE_2 = 1;
	public const int AI_PATTERN_WANDER_1 = 3;
	public const int AI_PATTERN_WANDER_2 = 4;
	public const int AI_PATTERN_ZOMBIE_WANDER = 5;
	
	public Animator animator;
	public GameObject squattingSprite;
	public GameObject body;
	public int aiPattern;
	
	/// <summary>
	/// Seconds left until Move picks the next action; each action sets it to its own duration.
	/// </summary>
	private float moveCounter;
	private TweenHandler tweenHandler;
	
	private void OnCreate() {
		// Pooled objects outlive scene loads, so the static lists keep referring to existing
		// objects.
		DontDestroyOnLoad(gameObject);
	}
	
	private void Awake() {
		tweenHandler = new TweenHandler(gameObject);
	}
	
	private void Update() {
		try {
			moveCounter -= Time.deltaTime;
			if(moveCounter < 0f) {
				Move();
			}
		}
		catch(System.Exception) {
		}
	}
	
	private void FixedUpdate() {
		if(tweenHandler != null) {
			tweenHandler.FixedUpdate();
		}
	}
	
	/// <summary>
	/// IDLE_2 and WANDER_2 start within the ranges passed to Randomize here (x -20 to 18, y -8 to
	/// 40), the same area WANDER_2 runs in; every other value uses x -38 to 3, y -6 to 10, the area
	/// WANDER_1 and ZOMBIE_WANDER run in. Facing is flipped at random, then Move picks the first
	/// action at once.
	/// </summary>
	public void SetAiPattern(int aiPattern) {
		this.aiPattern = aiPattern;
		switch(aiPattern) {
			case AI_PATTERN_IDLE_2:
			case AI_PATTERN_WANDER_2:
				tweenHandler.SetPos(MathLibrary.Randomize(-20, 18), MathLibrary.Randomize(-8, 40));
				if(MathLibrary.Randomize(0, 100) < 50) {
					body.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				else {
					body.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				break;
			case AI_PATTERN_ZOMBIE_WANDER:
			default:
				tweenHandler.SetPos(MathLibrary.Randomize(-38, 3), MathLibrary.Randomize(-6, 10));
				if(MathLibrary.Randomize(0, 100) < 50) {
					body.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				else {
					body.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				break;
		}
		// Facing is held on body's x scale, so the root object itself stays at scale 1.
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		Move();
	}
	
	public void Reset() {
		// Schedules the next Move for 0.05 seconds later, replacing whatever delay Move had set.
		moveCounter = (1f / 20f);
	}
	
	/// <summary>
	/// The rolls are chained, so each later chance applies only to what the earlier ones left: in
	/// the wander patterns a run has 30%, a jump 10% of the remaining 70% (about 7%), a squat half
	/// of the remaining 63% (about 31.5%), and standing takes the last 31.5%.
	/// </summary>
	public void Move() {
		switch(aiPattern) {
			case AI_PATTERN_ZOMBIE_WANDER:
				animator.gameObject.SetActive(true);
				squattingSprite.SetActive(false);
				if(MathLibrary.Randomize(0, 100) < 30) {
					// The walk duration becomes the countdown, so the next choice comes when the
					// tween is set to finish.
					moveCounter = AnimateZombieWalk(MathLibrary.Randomize(-38, 3), MathLibrary.Randomize(-6, 10));
				}
				else {
					AnimateZombieStand();
					moveCounter = MathLibrary.Randomize(6, 12);
				}
				break;
			case AI_PATTERN_WANDER_1:
				animator.gameObject.SetActive(true);
				squattingSprite.SetActive(false);
				if(MathLibrary.Randomize(0, 100) < 30) {
					moveCounter = AnimateRun(MathLibrary.Randomize(-38, 3), MathLibrary.Randomize(-6, 10));
				}
				else if(MathLibrary.Randomize(0, 100) < 10) {
					AnimateJump();
					moveCounter = MathLibrary.Randomize(2, 3);
				}
				else if(MathLibrary.Randomize(0, 100) < 50) {
					AnimateSquat();
					moveCounter = MathLibrary.Randomize(4, 8);
				}
				else {
					AnimateStand();
					moveCounter = MathLibrary.Randomize(6, 12);
				}
				break;
			case AI_PATTERN_WANDER_2:
				animator.gameObject.SetActive(true);
				squattingSprite.SetActive(false);
				if(MathLibrary.Randomize(0, 100) < 30) {
					moveCounter = AnimateRun(MathLibrary.Randomize(-20, 18), MathLibrary.Randomize(-8, 40));
				}
				else if(MathLibrary.Randomize(0, 100) < 10) {
					AnimateJump();
					moveCounter = MathLibrary.Randomize(2, 3);
				}
				else if(MathLibrary.Randomize(0, 100) < 50) {
					AnimateSquat();
					moveCounter = MathLibrary.Randomize(4, 8);
				}
				else {
					AnimateStand();
					moveCounter = MathLibrary.Randomize(6, 12);
				}
				break;
			
			case AI_PATTERN_IDLE_1:
			case AI_PATTERN_IDLE_2:
			// Any value not listed above ends up here too: the figure only squats or stands and
			// never changes position.
			default:
				if(MathLibrary.Randomize(0, 100) < 50) {
					AnimateSquat();
				}
				else {
					AnimateStand();
				}
				moveCounter = MathLibrary.Randomize(8, 12);
				break;
		}
	}
	
	private void AnimateStand() {
		animator.gameObject.SetActive(true);
		animator.Play("PersonStanding");
		squattingSprite.SetActive(false);
		if(MathLibrary.Randomize(0, 100) < 50) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	
	private void AnimateSquat() {
		// The squat is a static sprite rather than an animator state, so the animator object is
		// hidden while it shows.
		animator.gameObject.SetActive(false);
		squattingSprite.SetActive(true);
		if(MathLibrary.Randomize(0, 100) < 50) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Starts a tween to the target lasting 1 to 2 seconds and faces right (x scale 1) when the
	/// target lies right of the current position, else left; the duration is returned so Move uses
	/// it as the countdown.
	/// </summary>
	private int AnimateRun(int runToX, int runToY) {
		animator.gameObject.SetActive(true);
		animator.Play("PersonRunning");
		squattingSprite.SetActive(false);
		int moveDuration = MathLibrary.Randomize(1, 2);
		tweenHandler.SetTargetPos(runToX, runToY);
		tweenHandler.moveDuration = moveDuration;
		if(tweenHandler.GetTargetX() > tweenHandler.GetPos().x) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		return moveDuration;
	}
	
	private void AnimateJump() {
		animator.gameObject.SetActive(true);
		animator.Play("PersonJumping");
		squattingSprite.SetActive(false);
		if(MathLibrary.Randomize(0, 100) < 50) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Like AnimateRun, but each walk lasts 3 to 4 seconds and plays the zombie walk.
	/// </summary>
	private int AnimateZombieWalk(int runToX, int runToY) {
		animator.gameObject.SetActive(true);
		animator.Play("ZombieWalking");
		squattingSprite.SetActive(false);
		int moveDuration = MathLibrary.Randomize(3, 4);
		tweenHandler.SetTargetPos(runToX, runToY);
		tweenHandler.moveDuration = moveDuration;
		if(tweenHandler.GetTargetX() > tweenHandler.GetPos().x) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		return moveDuration;
	}
	
	private void AnimateZombieStand() {
		animator.gameObject.SetActive(true);
		animator.Play("ZombieStanding");
		squattingSprite.SetActive(false);
		if(MathLibrary.Randomize(0, 100) < 50) {
			body.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			body.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Takes the first pooled instance, making a new one when the pool is empty, so more than
	/// POOL_SIZE can exist; the result is still inactive and parented to the AssetManager, so the
	/// caller must activate and place it.
	/// </summary>
	public static PersonScript GetInstance() {
		if(pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		PersonScript personScript = (PersonScript)pool[0];
		pool.Remove(personScript);
		actives.Add(personScript);
		return personScript;
	}
	
	private static PersonScript MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject personObj = Instantiate(assetManager.personPrefab.gameObject);
		PersonScript personScript = personObj.GetComponent<PersonScript>();
		personScript.OnCreate();
		personScript.gameObject.SetActive(false);
		personScript.gameObject.transform.SetParent(assetManager.transform);
		return personScript;
	}
	
	public static void InitPool() {
		if(pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		// Adds a whole batch of 48 whenever fewer than 48 are pooled: a pool holding 10 grows to
		// 58, one holding 48 or more is left as is.
		if(pool.Count < POOL_SIZE) {
			for(int i=0; i<POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	public void HideUI() {
		gameObject.SetActive(false);
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		// The Contains checks mean a repeat call never lists an instance twice in either list.
		if(actives.Contains(this)) {
			actives.Remove(this);
		}
		if(!pool.Contains(this)) {
			pool.Add(this);
		}
	}
	
	public static void Cleanup() {
		if(actives == null) {
			return;
		}
		while(actives.Count > 0) {
			PersonScript personScript = (PersonScript)actives[0];
			actives.RemoveAt(0);
			// An entry whose object has already been destroyed is dropped without being pooled.
			if(personScript == null || personScript.gameObject == null) {
				continue;
			}
			personScript.HideUI();
		}
	}
	
	public static void DestroyPool() {
		if(pool == null) {
			return;
		}
		// Only pooled instances are destroyed; calling Cleanup first brings active ones into the
		// pool so they are destroyed as well.
		while(pool.Count > 0) {
			PersonScript personScript = (PersonScript)pool[0];
			pool.RemoveAt(0);
			Destroy(personScript.gameObject);
		}
	}
}
