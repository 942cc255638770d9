/*
 * Drives one tile of a grid puzzle. The tile finds its four neighbours with physics probes, holds
 * a colour, and turns drags and presses into colour changes that spread from tile to tile through
 * DOTween flip animations. A move starts in InputExit or SimulateInputMove, goes through MakeMove
 * to ChangeColorProcess, and spreads through Trigger, AddChangeColorCall and ChangeColor; changes
 * that arrive while a tile is animating wait in callList until TriggerCompleted runs them. Static
 * fields (the last pressed cube, CAN_TRIGGER, the hint cube and the last button colour) are shared
 * by every cube and allow one move per press. Start must run before FromCubeData, and FromCubeData
 * must run on every cube before any cube calls AnimateBeginState, which builds the disabled areas
 * and button clusters from the neighbour lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Utils = Assets.Scripts.Utils;

public class Cube : MonoBehaviour
{
    /// <summary>
    /// Colour changes waiting for the current animation to end. TriggerCompleted takes them from
    /// the front, in first-in first-out order, and SequenceEndColor reads the last one to predict
    /// the colour the cube will end up with.
    /// </summary>
    protected List<NextCall> callList = new List<NextCall> ();

#region "ANIMATION"
	/// <summary>
	/// The direction of the last flip. RestoreColor reuses it, so a restore turns the cube the same
	/// way.
	/// </summary>
	private CubeTriggerDirection currentDir = CubeTriggerDirection.UP;
	public Material ButtonCubeMat;
    public LevelController Level;
    public CubeFunction function;
    public bool DynamicShadowCasting;
    public RootCube RootCubeObject;

    GameObject ButtonCube;

    MeshRenderer meshRenderer;

    public delegate void OnTriggerListener();

    /// <summary>
    /// One-shot callbacks: TriggerOnTriggeredDelegates runs them and then clears the list, so each
    /// registered listener fires at most once.
    /// </summary>
    readonly List<OnTriggerListener> onTriggerListeners = new List<OnTriggerListener>();

    /// <summary>
    /// Always four slots after GetNeighbors, in the order up, down, left, right. A slot is null
    /// where no cube was found. GetNeighbor(dir) and GetNeighborDir depend on this order.
    /// </summary>
    List<Cube> neighbors;

    /// <summary>
    /// Captured once in Start; Restore puts the transform back to these values.
    /// </summary>
    Vector3 startPos, startScale;
	Quaternion startRotation;
	bool started = false;

    /// <summary>
    /// Set by JoinDisabledArea so the flood fill visits each cube only once.
    /// </summary>
    bool inDisabledArea = false;
    /// <summary>
    /// Becomes true in Update when every existing neighbour has this cube's colour.
    /// </summary>
    bool canBeEnabled = false;
    /// <summary>
    /// Non-null only on the cube that started a disabled area (the root); Update checks all members
    /// through this set.
    /// </summary>
    HashSet<Cube> disabledAreaRootList;
    /// <summary>
    /// Every member of a disabled area holds a reference to the same set, so pressing any member
    /// can bounce the whole area.
    /// </summary>
    HashSet<Cube> disabledAreaList;

    Sequence showHideTriggerAnimation;
    Sequence disabledSequenceAnimation;
    /// <summary>
    /// The main animation. IsPlaying, SequenceEndColor and the call queue all depend on it; the
    /// trigger lift and the disabled bounce use their own sequences.
    /// </summary>
    Sequence sequenceAnimation;

	void Start ()
	{
		if (!started) {
			started = true;
			// Spaces are removed because the name is later passed to Level.SaveButtonPressed.
			name = name.Replace (" ", "_");
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			startPos = transform.localPosition;
			startScale = transform.localScale;
			startRotation = transform.localRotation;
            // Registers with the level and the root, and probes for neighbours; the neighbour list
            // must exist before AnimateBeginState or any input handler runs.
            Level.RegisterCube(this);
            GetNeighbors ();
            RootCubeObject.AddCube(this);
        }
	}

	/// <summary>
	/// Moves the cube toward its resting height by one twentieth of the remaining gap per call and
	/// snaps once it is at or below that height. From y 1 toward 0 the steps go 1 → 0.95 → 0.9025.
	/// </summary>
	void AnimDown()
	{
        float functionY = GetFunctionY();
		Vector3 vec = transform.localPosition;
        if (vec.y > functionY) {
			vec.y -= (vec.y - functionY) / 20.0f;
		} else {
			vec.y = functionY;
		}
		transform.localPosition = vec;
	}

	void Update()
	{
        // Only disabled cubes run this: each checks its own colour condition, and the root checks
        // the whole area.
        if (function == CubeFunction.DISABLED) {
            if (!IsPlaying && !canBeEnabled) {
                List<Cube> notNull = neighbors.FindAll(x => x != null);
                List<Cube> neighboors = notNull.FindAll(x => x.GetColor == GetColor);
                // Missing neighbours are left out of both counts. With three existing neighbours
                // that all share the colour, 3 == 3 and the cube may be enabled. Once set, the
                // flag stays true until RestoreColor or Restore clears it.
                if (neighboors.Count == notNull.Count) {
                    canBeEnabled = true;
                }
            }

            if (disabledAreaRootList != null) {
                int k = 0;
                foreach (Cube c in disabledAreaRootList) {
                    if (c.canBeEnabled) k++;
                }
                // The root set always contains the root itself, so it is never empty. When every
                // member qualifies, all of them turn NORMAL together and play an in-place flip
                // with no spread, which lowers them to height 0.
                if (k == disabledAreaRootList.Count) {
                    foreach (Cube c in disabledAreaRootList) {
                        c.inDisabledArea = false;
                        c.function = CubeFunction.NORMAL;
                        c.ChangeColor (CubeTriggerDirection.ANY, c.GetColor, c.GetColor, 0, false);
                    }
                }
            }
        }

        // With no touches left, the cube recorded as pressed treats the press as released and
        // calls InputUp on whichever cube is still recorded.
        if (LAST_INPUT_DOWN_CUBE == this && Input.touches.Length == 0) {
            SimulateInputMove ();
            if (LAST_INPUT_DOWN_CUBE != null) {
                LAST_INPUT_DOWN_CUBE.InputUp ();
            }
        }
	}

    /// <summary>
    /// Recursive flood fill over the four neighbours. It collects disabled cubes of the given
    /// colour that are not yet in an area, and each joining cube stores the shared set.
    /// </summary>
    void JoinDisabledArea(ref HashSet<Cube> areaList, Color color) {
        if (function == CubeFunction.DISABLED && !inDisabledArea && GetColor == color) {
            this.disabledAreaList = areaList;
            inDisabledArea = true;
            areaList.Add(this);
            foreach (Cube c in neighbors) {
                if (c != null) c.JoinDisabledArea(ref areaList, color);
            }
        }
    }

    void Awake()
    {
        
    }

    /// <summary>
    /// Probes the world position half a unit up, down, left and right with a 0.1 radius. The list
    /// is filled with four nulls first so that indices 0 to 3 exist even where a probe finds
    /// nothing.
    /// </summary>
    void GetNeighbors()
    {
        Vector3 upVector   = gameObject.transform.position + new Vector3(  0.0f,  0.5f, 0);
        Vector3 downVector = gameObject.transform.position + new Vector3(  0.0f, -0.5f, 0);
        Vector3 leftVector = gameObject.transform.position + new Vector3(-0.5f,  0.0f, 0);
        Vector3 rigthVector= gameObject.transform.position + new Vector3( 0.5f,  0.0f, 0);

        neighbors = new List<Cube>();        

        neighbors.Add(null);
        neighbors.Add(null);
        neighbors.Add(null);
        neighbors.Add(null); 

        // A simple, lightweight test:
		neighbors [0] = GetNeighbor(Physics.OverlapSphere(upVector, 0.1f));
		neighbors [1] = GetNeighbor(Physics.OverlapSphere(downVector, 0.1f));
		neighbors [2] = GetNeighbor(Physics.OverlapSphere(leftVector, 0.1f));
		neighbors [3] = GetNeighbor(Physics.OverlapSphere(rigthVector, 0.1f));        
    }

	/// <summary>
	/// Returns the first collider that does not belong to this cube. If that collider has no Cube
	/// component the result is null, even when a later collider belongs to a cube.
	/// </summary>
	Cube GetNeighbor(Collider [] list)
	{
		foreach (Collider collider in list) {
			Cube neighbor = collider.gameObject.GetComponent<Cube> ();
			if (neighbor != this) {
				return neighbor;
			}
		}
		return null;
	}

    /// <summary>
    /// This colour changes when the flip's rise tween starts, after its delay, not when the whole
    /// animation ends.
    /// </summary>
    public Color GetColor {
        get {
            return originActualColor;
        }
    }

    public void ShowTriggerAnimation()
    {
        // While a lift or drop is running, this request is chained to run on completion.
        // OnComplete holds a single callback, so a later show or hide request replaces an earlier
        // pending one.
        if (IsShowingTriggerAnimation())
        {
            showHideTriggerAnimation.OnComplete(ShowTriggerAnimation);
            return;
        }

        float x = transform.localPosition.x;
        float z = transform.localPosition.z;

        showHideTriggerAnimation = DOTween.Sequence();
        // Lifts to local y 0.5 in 0.3 s and keeps x and z.
        showHideTriggerAnimation.Append(transform.DOLocalMove(new Vector3(x, 0.5f, z), 0.3f));

        showHideTriggerAnimation.Play();
    }

    public void HideTriggerAnimation()
    {
        if (IsShowingTriggerAnimation())
        {
            showHideTriggerAnimation.OnComplete(HideTriggerAnimation);
            return;
        }

        float x = transform.localPosition.x;
        float z = transform.localPosition.z;

        showHideTriggerAnimation = DOTween.Sequence();
        // Drops back to local y 0 in 0.3 s.
        showHideTriggerAnimation.Append(transform.DOLocalMove(new Vector3(x, 0, z), 0.3f));

        showHideTriggerAnimation.Play();
    }

    bool IsShowingTriggerAnimation() {
        return showHideTriggerAnimation != null && showHideTriggerAnimation.IsPlaying();
    }

    void StopTriggerAnimation()
    {
        if (showHideTriggerAnimation != null) {
            showHideTriggerAnimation.Kill();
            showHideTriggerAnimation = null;
        }
    }

    public void AddOnTriggerListener(OnTriggerListener delegateFunc) {
        onTriggerListeners.Add(delegateFunc);
    }
    void TriggerOnTriggeredDelegates() {
        foreach (OnTriggerListener func in onTriggerListeners) {
            func.Invoke ();
        }
        onTriggerListeners.Clear ();
    }

	/// <summary>
	/// Does not change this cube. It runs the pending listeners and queues the change on enabled
	/// neighbours: all four for ANY, otherwise only the one in dir. Because ChangeColor calls
	/// Trigger again, a direction gives a straight-line wave and ANY floods outward.
	/// </summary>
	public void Trigger ( CubeTriggerDirection dir, Color nextColor, Color changeColor, float delay = 0 )
	{
        TriggerOnTriggeredDelegates();
        if (dir == CubeTriggerDirection.ANY) {
			foreach (Cube neighbor in neighbors) {
				if (neighbor != null && neighbor.CubeEnabled) {
                    neighbor.AddChangeColorCall ( dir, nextColor, changeColor, delay);
				}
			}
		} else {
			Cube neighbor = GetNeighbor (dir);
            if (neighbor != null && neighbor.CubeEnabled) {
                neighbor.AddChangeColorCall ( dir, nextColor, changeColor, delay);
            }
		}
	}

    /// <summary>
    /// Set while a hide animation has shrunk the cube. It stops a second hide and tells
    /// RestoreColor to bring back the scale.
    /// </summary>
    bool hidden = false;
    public void RestoreColor(float delay) {
        // Pending changes are dropped and the restore is queued behind the current flip. After the
        // Clear, SequenceEndColor gives the colour of the running animation, which is the colour
        // the restore must expect.
        if (IsPlaying) {
            callList.Clear ();
            function = loadedFunction;
            callList.Add (new NextCall (currentDir, loadedColor, SequenceEndColor, delay, false));
        } else if (hidden) {
            function = loadedFunction;
            transform.localScale = startScale;
            ChangeColor (currentDir, loadedColor, GetColor, delay, false);
            hidden = false;
        } else if (GetColor != loadedColor) {
            function = loadedFunction;
            ChangeColor (currentDir, loadedColor, GetColor, delay, false);
            if (function == CubeFunction.BUTTON) {
                ShowButtonCube ();
            }
        } else if (CubeEnabled && loadedFunction == CubeFunction.DISABLED) {
            ShowDisableAnimation ();
        } else if (CubeEnabled && loadedFunction == CubeFunction.BUTTON) {
            ShowButtonAnimation ();
        }
        // A disabled cube must meet its neighbour condition again after a restore.
        if (loadedFunction == CubeFunction.DISABLED) {
            canBeEnabled = false;
        }
    }
    /// <summary>
    /// changeColor is the colour the cube is expected to have when the change applies. If the
    /// predicted end colour matches, the change runs now or, while an animation plays, is queued.
    /// Any other request is dropped unless the block below applies.
    /// </summary>
    void AddChangeColorCall(CubeTriggerDirection dir, Color nextColor, Color changeColor, float delay = 0, bool findNeighboor = true)
    {
        if (SequenceEndColor == changeColor)
        {

            if (IsPlaying)
            {
                callList.Add (new NextCall (dir, nextColor, changeColor, delay, findNeighboor));
            }
            else {
                ChangeColor (dir, nextColor, changeColor, delay, findNeighboor);
            }
            return;
        }
          /**
         * Sometomes the process can stuck in some strange behavior, here it
         *      is fixing to correct process.
         */
        if (dir == CubeTriggerDirection.ANY && SequenceEndColor == nextColor && IsPlaying) {

            // A queued call from the same colour with a later delay is replaced by this earlier
            // one. For example, a queued delay of 0.4 with a new delay of 0.2 leaves the call at
            // 0.2.
            if (callList.Count > 0) {
                NextCall call = callList [callList.Count - 1];
		        if ( call.changeColor == changeColor && call.delay > delay) {
                    callList.Remove (call);
                    callList.Add (new NextCall (dir, nextColor, changeColor, delay, findNeighboor));
                }
            } else if (GetColor == changeColor && currentAnimationDelay > delay) {
                sequenceAnimation.Kill ();
                ChangeColor (dir, nextColor, changeColor, delay, findNeighboor);
            }
        }
    }
	/// <summary>
	/// The delay of the latest flip, compared against new requests in AddChangeColorCall.
	/// </summary>
	float currentAnimationDelay = 0f;
    /// <summary>
    /// nextColor is applied when the rise tween starts; originActualColor is what GetColor returns.
    /// </summary>
    Color nextColor, originActualColor;

    private void ChangeColor(CubeTriggerDirection dir, Color nextColor, Color changeColor, float delay = 0, bool findNeighboor = true)
    {
        // The trigger lift tweens the same position and would fight the flip.
        StopTriggerAnimation();

        Vector3 rotationVec = new Vector3();

		currentDir = dir;

		// UP and DOWN turn half a turn about Z and LEFT and RIGHT about X, added in world axes;
		// ANY flips without turning.
		switch (dir)
		{
		case CubeTriggerDirection.UP:
			rotationVec = new Vector3(0.0f, 0.0f, 180.0f);
			break;
		case CubeTriggerDirection.DOWN:
			rotationVec = new Vector3(0.0f, 0.0f, -180.0f);
			break;
		case CubeTriggerDirection.LEFT:
			rotationVec = new Vector3(-180.0f, 0.0f, 0.0f);
			break;
		case CubeTriggerDirection.RIGHT:
			rotationVec = new Vector3(180.0f, 0.0f, 0.0f);
			break;
		case CubeTriggerDirection.ANY:
			rotationVec = new Vector3 (0.0f, 0.0f, 0.0f);
			break;
		default:
			break;
		}

        float moveTime = 0.25f;
		var x = transform.localPosition.x;
		var z = transform.localPosition.z;
        float functionY = GetFunctionY();

        // The sequence rises to y 1 after the delay (swapping the colour at that moment), holds at
        // y 1 while the rotation runs, then drops to the height of the cube's function: 0.75 s
        // after the delay.
        var moveTween   = transform.DOLocalMove(new Vector3(x, 1.0f, z), moveTime);
		currentAnimationDelay = delay;

        var rot = transform.DOLocalRotate(rotationVec, moveTime, RotateMode.WorldAxisAdd);
        rot.OnComplete(RotateAnimCompleted);
        // The disabled bounce also tweens Y and would fight the flip.
        KillDisabledAnimation();
		moveTween.SetDelay (delay);
		moveTween.OnStart (ChangeColor);
        this.nextColor = nextColor;

        sequenceAnimation = DOTween.Sequence();

        sequenceAnimation.Append(moveTween);
        sequenceAnimation.Append(transform.DOLocalMove(new Vector3(x, 1.0f, z), moveTime));

        sequenceAnimation.Join(rot);

        sequenceAnimation.Append(transform.DOLocalMove(new Vector3(x, functionY, z), moveTime));
        sequenceAnimation.OnComplete(TriggerCompleted);

        sequenceAnimation.Play();

        if (findNeighboor) {
			// Each ring of the wave starts slightly later than the last. Delay 0 gives 0.1 s more;
			// delay 2 gives cos(1)/10 ≈ 0.054 s more.
			float time = Mathf.Cos (delay / 2.0f) / 10f;
            Trigger(dir, nextColor, changeColor, delay + time);
        }
    }

    /// <summary>
    /// Reflects only the main sequence; the trigger lift and the disabled bounce do not count.
    /// </summary>
    public bool IsPlaying
    {
        get {
            if (sequenceAnimation == null)
                return false;
            return sequenceAnimation.IsPlaying();
        }
    }
    /// <summary>
    /// Runs as OnStart of the rise tween. It plays a sound with pitch 1.0–1.2, and reports the
    /// change before storing it, so Level gets the old colour from GetColor.
    /// </summary>
    void ChangeColor()
	{
		SoundCenter.Instance.PlaySound ("cube", loop: false, pitch : 1 + Random.Range(0.0f, 0.2f));
        Level.RegisterColorChange(this, nextColor, GetColor);
        ChangeColor(nextColor);
    }

    void ChangeColor(Color color) {
        originActualColor = color;
    }

    private void RotateAnimCompleted()
    {
        // Sets a fixed rotation after each flip instead of letting the world-axis additions pile
        // up.
        transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
    }

    /// <summary>
    /// Clearing the field first makes IsPlaying false, so the queued call can start a new sequence.
    /// The function and hide animations also end here, so queued changes wait for them too.
    /// </summary>
    void TriggerCompleted()
    {
        sequenceAnimation = null;
        if (callList.Count > 0) {
            NextCall call = callList [0];
            callList.Remove (call);
            ChangeColor (call.dir, call.nextColor, call.changeColor, call.delay, call.findNeighboor);
        }
    }

    /// <summary>
    /// The colour the cube will have after all queued work: the last queued nextColor, then the
    /// running flip's nextColor, then the current colour.
    /// </summary>
    public Color SequenceEndColor {
        get {
            if (IsPlaying) {
                if (callList.Count > 0) {
                    return callList[callList.Count - 1].nextColor;
                }
                return nextColor;
            } else {
                return GetColor;
            }
        }
    }

    /// <summary>
    /// Maps a direction to its slot. ANY and any other value keep index 0, so they return the up
    /// neighbour.
    /// </summary>
    public Cube GetNeighbor (CubeTriggerDirection dir)
	{
		int index = 0;
		switch (dir) {
		case CubeTriggerDirection.UP:
			index = 0;
			break;
		case CubeTriggerDirection.DOWN:
			index = 1;
			break;
		case CubeTriggerDirection.LEFT:
			index = 2;
			break;
		case CubeTriggerDirection.RIGHT:
			index = 3;
			break;
		}
		if ( index < neighbors.Count ) {
			return neighbors [index];
		}
		return null;
	}

	/// <summary>
	/// Flood fill over connected BUTTON cubes of the same colour, this cube included; Contains
	/// stops revisits.
	/// </summary>
	private void FillButtonCubes(ref List<Cube> outList) {
        if (function == CubeFunction.BUTTON) {
            if (!outList.Contains(this)) {
                outList.Add (this);
                foreach (Cube c in neighbors) {
                    if (c != null && c.GetColor == GetColor) {
                        c.FillButtonCubes (ref outList);
                    }
                }
            }
        }
    }

    bool buttonDown = false;
    List<Cube> ButtonCubes;
    /// <summary>
    /// Shared by all cubes: the cube the current press or drag started on.
    /// </summary>
    static Cube LAST_INPUT_DOWN_CUBE = null;
    /// <summary>
    /// The colour and function loaded by FromCubeData, which RestoreColor returns to.
    /// </summary>
    Color loadedColor;
    CubeFunction loadedFunction;

    /// <summary>
    /// Presses the whole connected same-colour button cluster. The buttonDown guard ends the
    /// recursion, and CAN_TRIGGER blocks drag moves while the button is held. Each pressed cube
    /// drops 0.25 from its current height, so 0.75 becomes 0.5.
    /// </summary>
    private void OnButtonDown()
    {
        if (!buttonDown) {
            if (function == CubeFunction.BUTTON) {
                CAN_TRIGGER = false;
                buttonDown = true;
                Vector3 vec = transform.localPosition;
                vec.y -= 0.25f;
                transform.localPosition = vec;
                foreach (Cube c in neighbors) {
                    if (c != null && c.GetColor == GetColor) {
                        c.OnButtonDown ();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releasing turns each pressed cube NORMAL at y 0 first, so the flip below settles at height
    /// 0. Enabled neighbours of another colour receive this colour as an ANY change, which floods
    /// on. Same-colour neighbours are released recursively. Then the button cube is hidden, the
    /// listeners run, and an in-place flip plays.
    /// </summary>
    private void OnButtonUp() {
        if (buttonDown) {
            buttonDown = false;
            function = CubeFunction.NORMAL;
            Vector3 vec = transform.localPosition;
            vec.y = 0;
            transform.localPosition = vec;
            foreach (Cube c in neighbors) {
                if (c != null) {
                    if (c.GetColor != GetColor) {
                        if (c.CubeEnabled) {
                            c.AddChangeColorCall (CubeTriggerDirection.ANY, GetColor, c.GetColor);
                        }
                    } else {
                        c.OnButtonUp ();
                    }
                }
            }
            ButtonCube.SetActive(false);
            TriggerOnTriggeredDelegates();
            ChangeColor (CubeTriggerDirection.ANY, GetColor, GetColor, 0, false);
        }
    }
    static Color LAST_MOUSE_BUTTON_COLOR;
    /// <summary>
    /// Cancels a press without a move. It puts the cluster back at button height and records its
    /// colour, so InputOver lets the pointer press that cluster again on re-entry.
    /// </summary>
    private void OnButtonExit()
    {
        if (buttonDown) {
            LAST_MOUSE_BUTTON_COLOR = GetColor;
            buttonDown = false;
            Vector3 vec = transform.localPosition;
            vec.y = BUTTON_Y_POSITION;
            transform.localPosition = vec;
            foreach (Cube c in neighbors) {
                if (c != null && c.GetColor == GetColor) {
                    c.OnButtonExit ();
                }
            }
        }
    }

    private void OnTouchDown()
    {
        // Only a single-touch press re-arms moves; further fingers leave CAN_TRIGGER as it is.
        if (Input.touches.Length == 1) {
            CAN_TRIGGER=true;
        }
		SoundCenter.Instance.PlaySound ("cube", loop: false, pitch : 1.0f);
        InputDown();
    }

    private void OnTouchUp()
    {
        InputUp();
    }

    private void OnTouchDrag()
    {
        OnTouchOver();
    }

    private void OnTouchOver()
    {
        InputOver();
    }

    private void OnTouchExit()
    {
        InputExit();
    }

    /// <summary>
    /// The move is made from the recorded cube, not this one. When the pointer has reached a cube
    /// that is not adjacent to the recorded one, this walks from the recorded cube toward the
    /// pointer and tries MakeMove at each step. The first success moves the record to the
    /// stepped-to cube. The walk stops on a missing neighbour or on reaching this cube.
    /// </summary>
    bool SimulateInputMove()
    {
        //Ha vagyok csúszás alatt, akkor kérem a soron következő cuccot valamerre term.

        if (LAST_INPUT_DOWN_CUBE != null && !IsNeighbor(LAST_INPUT_DOWN_CUBE))
        {
            Cube start = LAST_INPUT_DOWN_CUBE;
            Vector3 mousePos = TouchInput.GetLastKnownTouchPosition();
            mousePos.z = 0;
            while (start != this)
            {
                // Screen positions of the cube's top centre and of the pointer are compared with z
                // zeroed, so the direction is 2D.
                Vector3 startPos = Camera.main.WorldToScreenPoint(start.transform.position + new Vector3(0, 0.5f, 0));
                startPos.z = 0;

                // Origin minus pointer; GetNeighborByVector reverses this again, so a pointer
                // above the cube gives its UP neighbour.
                Cube next = start.GetNeighborByVector(startPos - mousePos);

                if (next == null)
                    break;
                if (start.MakeMove(start.GetNeighborDir(next)))
                {
                    LAST_INPUT_DOWN_CUBE = next;
                    return true;
                }
                start = next;
            }
        }

        return false;
    }

    void InputDown() {
        // Moves must be armed; a disabled cube disarms them and bounces its whole area instead of
        // taking the press.
        if (TouchInput.InputEnabled && CAN_TRIGGER)
        {
            if (function == CubeFunction.DISABLED) {
                CAN_TRIGGER = false;
                if (disabledAreaList != null) {
                    foreach (Cube c in disabledAreaList) {
                        if (c != null) c.ShowDisabledAnimation();
                    }
                }
                return;
            }
            // If an earlier press is still recorded, a skipped-over move is tried first, and a
            // successful one ends the press here.
            if (LAST_INPUT_DOWN_CUBE != null)
            {
                if(SimulateInputMove()){
                    return;
                }
            }

            LAST_INPUT_DOWN_CUBE = this;

            // The drag origin that InputExit measures the pointer against, taken at the cube's top
            // centre.
            mouseDownPos = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 0.5f, 0));
            if (function == CubeFunction.BUTTON) {
                bool hintCorrect = true;
                // While a hint is active, only the hinted cube's button cluster can be pressed.
                // This needs ButtonCubes, which AnimateBeginState builds.
                if ( HintCube != null && this != HintCube)
                {
                    hintCorrect = false;
                    foreach (Cube c in ButtonCubes) {
                        if (c == HintCube) {
                            hintCorrect = true;
                            break;
                        }
                    }
                }
                if (hintCorrect)
                {
                    OnButtonDown();
                }
            }
        }
    }

    /// <summary>
    /// Releasing a held button counts as a user move and saves the button name before the release
    /// floods colour.
    /// </summary>
    void InputUp() {
        LAST_INPUT_DOWN_CUBE = null;
        if (buttonDown) {
            Level.RegisterUserMove ();
            Level.SaveButtonPressed (name);
            OnButtonUp();
        }
        CAN_TRIGGER = true;
    }

    void InputOver() {
        // Runs when a held pointer enters a cube other than the recorded one. Enabled cubes and
        // buttons of the last exited colour are treated as a fresh press; other cubes disarm
        // moves.
        if (LAST_INPUT_DOWN_CUBE != this && TouchInput.MouseDown()) {
            if (CubeEnabled || (function == CubeFunction.BUTTON && LAST_MOUSE_BUTTON_COLOR == GetColor))
            {
                // A press that slid off this button's cluster made no move, so it may press again.
                if (function == CubeFunction.BUTTON && ButtonCubes.Contains(LAST_INPUT_DOWN_CUBE)) {
                    CAN_TRIGGER = true;
                }
                InputDown();

            } else if (!CubeEnabled)
            {
                CAN_TRIGGER = false;
            }
        }
    }

    /// <summary>
    /// Screen-space drag origin set by InputDown.
    /// </summary>
    Vector3 mouseDownPos = new Vector3();
    void InputExit() {
        // A move is made only when the pointer leaves this cube while held, with moves armed and
        // no running animation. The drag direction from the origin picks the neighbour.
        if (TouchInput.MouseDown() && CubeEnabled && CAN_TRIGGER && !IsPlaying && TouchInput.InputEnabled)
        {
            Vector3 downPos = mouseDownPos;
            Vector3 mousePos = TouchInput.GetLastKnownTouchPosition();
            mousePos.z = downPos.z = 0;

            Cube next = GetNeighborByVector(downPos - mousePos);
            MakeMove(GetNeighborDir(next));

        }
        // Cleared before OnButtonExit, which sets it again only if a button here was held.
        LAST_MOUSE_BUTTON_COLOR = new Color(0,0,0,0);
        OnButtonExit();
    }

	/// <summary>
	/// A null argument matches an empty neighbour slot and returns true.
	/// </summary>
	bool IsNeighbor ( Cube cube )
	{
		foreach (Cube neighbor in neighbors) {
			if ( cube == neighbor ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The inverse of GetNeighbor(dir); ANY means the cube is not adjacent.
	/// </summary>
	CubeTriggerDirection GetNeighborDir ( Cube cube )
	{
		if ( cube == neighbors[0]) return CubeTriggerDirection.UP;
		if ( cube == neighbors[1]) return CubeTriggerDirection.DOWN;
		if ( cube == neighbors[2]) return CubeTriggerDirection.LEFT;
		if ( cube == neighbors[3]) return CubeTriggerDirection.RIGHT;
		return CubeTriggerDirection.ANY;
	}

	bool MakeMove(CubeTriggerDirection dir)
	{
        // Only NORMAL cubes can start a move, and only toward an enabled neighbour of a different
        // colour. A move disarms CAN_TRIGGER until the next release.
        if (!CubeEnabled)
        {
            return false;
        }
        Cube neighbor = GetNeighbor(dir);

        if (CAN_TRIGGER && neighbor != null && neighbor.GetColor != GetColor && neighbor.CubeEnabled)
        {

            CAN_TRIGGER = false;
            CubeTriggerDirection leftDir = CubeTriggerDirection.UP;
            CubeTriggerDirection rightDir = CubeTriggerDirection.UP;

            // The side directions run across the move axis. RIGHT or LEFT gives UP and DOWN, so
            // the same-colour runs above and below this cube go into the process with the
            // neighbour's colour.
            switch (dir)
            {
                case CubeTriggerDirection.DOWN:
                    leftDir   = CubeTriggerDirection.LEFT;
                    rightDir = CubeTriggerDirection.RIGHT;
                    break;
                case CubeTriggerDirection.LEFT:
                    leftDir  = CubeTriggerDirection.UP;
                    rightDir = CubeTriggerDirection.DOWN;
                    break;
                case CubeTriggerDirection.RIGHT:
                    leftDir  = CubeTriggerDirection.UP;
                    rightDir = CubeTriggerDirection.DOWN;
                    break;
                case CubeTriggerDirection.UP:
                    leftDir  = CubeTriggerDirection.LEFT;
                    rightDir = CubeTriggerDirection.RIGHT;
                    break;
            }

            List<Cube> leftList  = GetColorNeighboors(leftDir);
            List<Cube> rightList = GetColorNeighboors(rightDir);

            new ChangeColorProcess(Level, this, leftList, rightList, neighbor.GetColor, dir).Apply();
            return true;
        }
        // A failed move into a disabled cube bounces its whole area.
        if (neighbor != null && neighbor.function == CubeFunction.DISABLED) {
            if (neighbor.disabledAreaList != null) {
                foreach (Cube c in neighbor.disabledAreaList) {
                    if (c != null) c.ShowDisabledAnimation();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Chooses the screen axis with the smallest angle to the vector and maps it to the opposite
    /// direction. The strict &lt; keeps the earlier axis on ties. For example, (1, 0.2, 0) lies
    /// closest to right and gives LEFT. A zero vector normalizes to zero and returns null.
    /// </summary>
    Cube GetNeighborByVector(Vector3 dirVec)
    {
        dirVec = dirVec.normalized;
        if (dirVec.magnitude != 0)
        {
            CubeTriggerDirection dir = CubeTriggerDirection.UP;
            float angle = 180.0f;
            if (Vector3.Angle(dirVec, Vector3.up) < angle)
            {
                angle = Vector3.Angle(dirVec, Vector3.up);
                dir = CubeTriggerDirection.DOWN;
            }

            if (Vector3.Angle(dirVec, Vector3.down) < angle)
            {
                angle = Vector3.Angle(dirVec, Vector3.down);
                dir = CubeTriggerDirection.UP;
            }

            if (Vector3.Angle(dirVec, Vector3.left) < angle)
            {
                angle = Vector3.Angle(dirVec, Vector3.left);
                dir = CubeTriggerDirection.RIGHT;
            }
            if (Vector3.Angle(dirVec, Vector3.right) < angle)
            {
                angle = Vector3.Angle(dirVec, Vector3.right);
                dir = CubeTriggerDirection.LEFT;
            }

            return GetNeighbor(dir);
        }
        return null;
    }

    /// <summary>
    /// Walks in a straight line from this cube and collects enabled cubes whose current or
    /// predicted colour is this cube's colour. It stops at the first cube that fails the test.
    /// </summary>
    List<Cube> GetColorNeighboors(CubeTriggerDirection dir)
    {
        List<Cube> neig = new List<Cube>();
        for (Cube c = GetNeighbor(dir); c != null && (c.GetColor == GetColor || c.SequenceEndColor ==  GetColor) && c.CubeEnabled; c = c.GetNeighbor(dir))
        {
            neig.Add(c);
        }
        return neig;
    }
    #endregion
    #region "CUBE_FUNCTION"
    /// <summary>
    /// Resting heights: NORMAL 0, disabled −0.5, button 0.75.
    /// </summary>
    private static float DISABLED_Y_POSITION = -0.5f;
    private static float BUTTON_Y_POSITION = 0.75f;
    /// <summary>
    /// Shared by every cube, so one armed press allows at most one move.
    /// </summary>
    private static bool CAN_TRIGGER = true;
    private const float ButtonColorMultipler = 1.1f;
    private const float DisabledColorMultipler = 0.9f;

    /// <summary>
    /// Disabled and button cubes are left out of moves and colour spreading.
    /// </summary>
    public bool CubeEnabled
    {
        get {
            return function == CubeFunction.NORMAL;
        }
    }

    /// <summary>
    /// The colour is set directly, without animation. The queue is cleared before Restore, because
    /// completing a running sequence calls TriggerCompleted, which would otherwise start a queued
    /// flip.
    /// </summary>
    public void FromCubeData(CubeData cube)
    {
        loadedColor = cube.color;
        function = loadedFunction = cube.function;
        ChangeColor (loadedColor);
        callList.Clear ();
        Restore ();
    }

    /// <summary>
    /// Snaps back to the start transform and resets the disabled-area state. AnimateBeginState must
    /// run afterwards to rebuild the areas.
    /// </summary>
    private void Restore()
    {
        hidden = false;
        if (sequenceAnimation != null && sequenceAnimation.IsPlaying()) {
            sequenceAnimation.Complete ();
        }
        sequenceAnimation = null;
        if (function == CubeFunction.BUTTON) {
            CreateButtonCube ();
        } else if (ButtonCube != null) {
            ButtonCube.SetActive (false);
        }
        transform.localScale = startScale;
        transform.localPosition = startPos;
        transform.localRotation = startRotation;
        function = loadedFunction;
        inDisabledArea = false;
        canBeEnabled = false;
        disabledAreaRootList = null;
        disabledAreaList = null;
    }

    /// <summary>
    /// The first disabled cube not yet in an area becomes its root and pulls in connected
    /// same-colour disabled cubes. This relies on Restore having cleared inDisabledArea on every
    /// cube first. After this call ButtonCubes is never null; it is empty for non-buttons.
    /// </summary>
    public void AnimateBeginState()
    {
        ApplyFunction ();
        if (function == CubeFunction.DISABLED && !inDisabledArea) {
            disabledAreaRootList = new HashSet<Cube> ();
            disabledAreaList = disabledAreaRootList;
            JoinDisabledArea (ref disabledAreaRootList, GetColor);
        }
        ButtonCubes = new List<Cube>();
        if (function == CubeFunction.BUTTON) {
            ButtonCubes = new List<Cube>();
            FillButtonCubes (ref ButtonCubes);
        }
	}

    void ApplyFunction()
    {
        switch (function)
        {
            case CubeFunction.NORMAL:
                break;
            case CubeFunction.DISABLED:
                ShowDisableAnimation();
                break;
            case CubeFunction.BUTTON:
                ShowButtonAnimation();
                break;
        }
    }

    /// <summary>
    /// Resting height for the current function; the flip ends there.
    /// </summary>
    float GetFunctionY()
    {
        switch (function)
        {
            case CubeFunction.NORMAL:
                return 0;
            case CubeFunction.DISABLED:
                return DISABLED_Y_POSITION;
            case CubeFunction.BUTTON:
                return BUTTON_Y_POSITION;
        }
        return (0);
    }

    /// <summary>
    /// One hint at a time across all cubes; StopHint resets the direction to ANY.
    /// </summary>
    static Cube HintCube;

    static CubeTriggerDirection HintCubeDir;

    public static Cube HINT_CUBE {
        get {
            return HintCube;
        }
    }

    public static CubeTriggerDirection HINT_CUBE_DIR {
        get {
            return HintCubeDir;
        }
    }

    public bool IsHintCube {
        get {
            return HintCube == this;
        }
    }

    public void StartHint(CubeTriggerDirection dir)
    {
        HintCube = this;
        HintCubeDir = dir;
    }

    public void StopHint()
    {
        HintCube = null;
        HintCubeDir = CubeTriggerDirection.ANY;
    }

    void KillDisabledAnimation()
    {
        if (disabledSequenceAnimation != null) {
            disabledSequenceAnimation.Kill ();
        }
    }

    /// <summary>
    /// A bounce: down to −0.8 and back to −0.5 in 1 s. It is skipped while the main sequence runs.
    /// </summary>
    public void ShowDisabledAnimation()
    {
        if (!IsPlaying && function == CubeFunction.DISABLED) {
            KillDisabledAnimation ();
            disabledSequenceAnimation = DOTween.Sequence ();
            disabledSequenceAnimation.Append (transform.DOLocalMoveY (DISABLED_Y_POSITION - 0.3f, 0.5f));
            disabledSequenceAnimation.Append (transform.DOLocalMoveY (DISABLED_Y_POSITION, 0.5f));
            disabledSequenceAnimation.Play ();
        }
    }

    /// <summary>
    /// Uses the main sequence, so IsPlaying is true during the 1 s sink and queued changes wait for
    /// it.
    /// </summary>
    private void ShowDisableAnimation()
	{
        function = CubeFunction.DISABLED;
		KillDisabledAnimation ();

		sequenceAnimation = DOTween.Sequence();
		sequenceAnimation.Append(transform.DOLocalMoveY(DISABLED_Y_POSITION, 1.0f));
        sequenceAnimation.OnComplete(TriggerCompleted);
        sequenceAnimation.Play();
    }

    /// <summary>
    /// The child cube is created once and reused. Its collider is disabled so physics queries do
    /// not hit it. Each colour channel is raised by 15%, so red 0.6 becomes 0.69.
    /// </summary>
    void CreateButtonCube() {
        if (ButtonCube == null)
        {
            ButtonCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            ButtonCube.transform.localScale = new Vector3(0.8f, 1.2f, 0.8f);
            ButtonCube.GetComponent<MeshRenderer>().material = ButtonCubeMat;
            ButtonCube.GetComponent<BoxCollider>().enabled = false;
            ButtonCube.layer = gameObject.layer;
        }
        Color buttonColor = GetColor;
        buttonColor.r += buttonColor.r * 0.15f;
        buttonColor.g += buttonColor.g * 0.15f;
        buttonColor.b += buttonColor.b * 0.15f;

        ButtonCube.transform.parent = transform;
        ButtonCube.transform.localPosition = new Vector3();
        // Set again after parenting, because assigning transform.parent keeps the world scale,
        // which changes localScale.
        ButtonCube.transform.localScale = new Vector3(0.8f, 1.2f, 0.8f);
        ButtonCube.transform.rotation = Quaternion.identity;
        ButtonCube.GetComponent<MeshRenderer>().material.color = buttonColor;
        ButtonCube.SetActive(true);
    }

    void ShowButtonCube()
    {
        if (ButtonCube != null)
        {
            ButtonCube.transform.localPosition = new Vector3();
            ButtonCube.transform.localScale = new Vector3(0.8f, 1.2f, 0.8f);
            ButtonCube.transform.rotation = Quaternion.identity;
            ButtonCube.SetActive(true);
        } else {
            CreateButtonCube ();
        }
    }

    /// <summary>
    /// Rises to button height over 1 s as the main sequence.
    /// </summary>
    private void ShowButtonAnimation()
    {
        ShowButtonCube();
        KillDisabledAnimation ();
        function = CubeFunction.BUTTON;
        sequenceAnimation = DOTween.Sequence();
        sequenceAnimation.Append(transform.DOLocalMoveY(BUTTON_Y_POSITION, 1.0f));
        sequenceAnimation.OnComplete(TriggerCompleted);
        sequenceAnimation.Play();
    }
    #endregion
    #region HIDE_ANIMATION
    
    /// <summary>
    /// Variant indices run from 0 to 7. Larger values are clamped to 7, and negative values fall to
    /// the default case.
    /// </summary>
    public const int HIDE_ANIMATIONS = 8;
    int currentHideAnimationNumber;
    public void ShowHideAnimation(float delay, int animationNumber) {
        // The cube must be idle and not yet hidden. Because hidden is set here, each cube hides
        // only once, which ends the spread through HideAnimUpdate.
        if (sequenceAnimation == null && !hidden) {
            if (animationNumber >= HIDE_ANIMATIONS)
                animationNumber = HIDE_ANIMATIONS - 1;
            currentHideAnimationNumber = animationNumber;
            hidden = true;
            KillDisabledAnimation ();
            float x = transform.localPosition.x;
            float z = transform.localPosition.z;

            sequenceAnimation = DOTween.Sequence ();
            sequenceAnimation.SetDelay (delay);
            Tweener aTween;
            float hideTime = 0.5f;
            switch (animationNumber) {
                case 0:
                default://stack animation
                    aTween = transform.DOLocalMove (new Vector3 (x, -1.1f, z), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Append (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
                case 1: //up animation
                    aTween = transform.DOLocalMove (new Vector3 (x, 1.0f, z), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Append (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
                case 2:
                    aTween = transform.DOLocalMove (new Vector3 (x, 1.0f, z), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Append (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
                case 3:
                    aTween = transform.DOLocalMove (new Vector3 (x, 5.0f, z), hideTime);
				    aTween.SetEase(Ease.InQuad);
					sequenceAnimation.Append (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
                case 4:    //to back and turn
                    aTween = transform.DOLocalMove (new Vector3 (x, -0.1f, z), hideTime);
                    sequenceAnimation.Append (aTween);
                    // Random.Range with ints excludes the upper bound, so the angle is in [−180,
                    // 180).
                    aTween = transform.DOLocalRotate (new Vector3 (Random.Range(-180,180), 0, 0), hideTime, RotateMode.Fast);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
                case 5: //left or right
				{
					// The turn direction depends on local z: a cube at z 3 turns −90 about X.
					float angleLR =	(z < 5.0f) ? -90.0f: 90.0f;
					aTween = transform.DOLocalMove (new Vector3 (x, -0.1f, z), hideTime);
                    sequenceAnimation.Append (aTween);
					aTween = transform.DOLocalRotate (new Vector3 (angleLR, 0, 0), hideTime, RotateMode.Fast);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
				}
                case 6:
				{
					// The turn direction depends on local x: a cube at x 3 turns +90 about Z.
					float angle =	(x < 8.0f) ? 90.0f: -90.0f;
                    aTween = transform.DOLocalMove (new Vector3 (x, -0.1f, z), hideTime);
                    sequenceAnimation.Append (aTween);
					aTween = transform.DOLocalRotate (new Vector3 (0, 0, angle), hideTime, RotateMode.Fast);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
				}
                case 7:
                    aTween = transform.DOLocalMove (new Vector3 (x, -0.1f, z), hideTime);
                    sequenceAnimation.Append (aTween);
                    aTween = transform.DOLocalRotate (new Vector3 (0, 180f, 0), hideTime, RotateMode.Fast);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    aTween = transform.DOScale (new Vector3 (), hideTime);
				    aTween.SetEase(Ease.InQuad);
                    sequenceAnimation.Join (aTween);
                    break;
            }

            sequenceAnimation.OnStart (HideAnimationStarted);
            sequenceAnimation.OnUpdate (HideAnimUpdate);
            sequenceAnimation.OnComplete (TriggerCompleted);
            sequenceAnimation.Play ();
        }
    }

    void HideAnimationStarted()
    {
	}

	/// <summary>
	/// A coroutine: it waits the given seconds and then asks the vibration manager to play; it
	/// needs StartCoroutine to run.
	/// </summary>
	IEnumerator ExecuteAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
		Utils.VibrationManager.INSTANCE.PlayVibration(26);
	}

    void HideAnimUpdate()
    {
        // Once past 0.065 s, every update asks the neighbours to hide with the same delay and
        // variant. Neighbours that are busy or already hidden ignore it, and busy ones are asked
        // again on later updates while this sequence runs.
        if (sequenceAnimation.Elapsed(false) > 0.065f) {
            foreach (Cube c in neighbors) {
                if (c != null) {
                    c.ShowHideAnimation(sequenceAnimation.Delay(), currentHideAnimationNumber);
                }
            }
        }
    }
    #endregion
}
