/*
 * Runs the rotating tower. Each frame it reads pointer and arrow-key input, eases the camera
 * toward the stack height, updates blocks and checks for full layers. RefreshGeneration sorts the
 * cells of kinematic blocks into 20 height layers. CheckField clears the lowest layer holding nine
 * or more cells, splits blocks cut by that layer and sets every child block falling. Swipes wait
 * in swipeStack and play one at a time as 90-degree rotation coroutines. A non-null swipeCoroutine
 * holds back both the next swipe and the next generator.Generate call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class MainBlock : MonoBehaviour
{
	public GameObject parentBlock;
	public GameObject camera;

	[SerializeField]
	private GameObject block;
	public PSColorSwitcher ps;

	/// <summary>
	/// One list per height layer; RefreshGeneration fills them and CheckField empties them every
	/// call. Only indices 0 to 19 are used.
	/// </summary>
	List<Cell>[] CellsToRemove;
	public List<Cell> Cells;
	public List<Block> Blocks;
	public List<Block> BlocksToRemove;

	public int currentStackLevel;

	public List<Vector3> cubeNaturalPositions;

	/// <summary>
	/// Counted cell positions in the tower's axes, used to detect two cells in one slot.
	/// </summary>
	List<Vector3> cubePositions;

	float lastTouchTime;
	Vector2 lastTouchPos = new Vector2(0.0f, 0.0f);

	bool swiped;
	bool tapped;

	[SerializeField] float swipeSpeed;
	Vector2 downTouchPos = new Vector2(0, 0);
	float downTouchTime;

	[SerializeField] float tapMaxLength;
	[SerializeField] float tapMinDuration;

	/// <summary>
	/// Pending rotations, consumed oldest first; a negative entry starts MoveLeft and any other
	/// starts MoveRight.
	/// </summary>
	List<int> swipeStack = new List<int>();
	public Coroutine swipeCoroutine;

	public bool allStopped = true;
	public bool checkfield = true;

	[SerializeField] public AudioSource downSound;
	[SerializeField] public AudioSource swipeSound;
	[SerializeField] public AudioSource goodSound;
	[SerializeField] public AudioSource goodGoodSound;
	[SerializeField] public AudioSource goodGoodGoodSound;

	[SerializeField] public AudioSource goodG4;
	[SerializeField] public AudioSource goodG5;
	[SerializeField] public AudioSource goodG6;

	[SerializeField] public TetrisGenerator generator;

	/// <summary>
	/// A queued swipe starts on the frame this reads 2, leaving a gap of one or two frames between
	/// rotations.
	/// </summary>
	int waitForOneFrame;

	/// <summary>
	/// Seconds during which all blocks have been kinematic; it is reset whenever a block moves or a
	/// layer is cleared.
	/// </summary>
	float stoppedCounter = 0.0f;

	/// <summary>
	/// Armed on the first frame of rest, so that exactly one rescan is requested after 0.01 s.
	/// </summary>
	bool checkFieldOnce;

	private void Awake()
    {
		currentStackLevel = 0;
		CellsToRemove = new List<Cell>[50];
		cubePositions = new List<Vector3>();
		cubeNaturalPositions = new List<Vector3>();
		Cells = new List<Cell>();

		for (int i = 0; i < 50; i++)
		{
			CellsToRemove[i] = new List<Cell>();
		}
	}    

	/// <summary>
	/// Input runs when unpaused or during the swipe and tap tutorials. The camera moves when
	/// unpaused or during the border tutorial. Blocks and layer checks run only when unpaused.
	/// </summary>
	void Update()
    {
        if( ! BaseSceneManager<Gameplay>.Instance.IsPaused() ||
			BaseSceneManager<Gameplay>.Instance.IsShowingControlsTutorialSwipe() ||
			BaseSceneManager<Gameplay>.Instance.IsShowingControlsTutorialTap() )
		{
			UpdateInput();
		}

		if( ! BaseSceneManager<Gameplay>.Instance.IsPaused() || BaseSceneManager<Gameplay>.Instance.IsShowingBorderTutorial() )
        {
			// The camera targets y = 58 + 2 per stack level and size 21 + 1.4 per level. It closes
			// 10% of the gap each frame; at level 5 the targets are y 68 and size 28.
			float cameraY = Mathf.Lerp(camera.transform.localPosition.y, 58 + currentStackLevel * 2, 0.1f);
			camera.transform.localPosition = new Vector3(camera.transform.localPosition.x, cameraY, camera.transform.localPosition.z);
			camera.GetComponent<Camera>().orthographicSize = Mathf.Lerp(camera.GetComponent<Camera>().orthographicSize, 21 + currentStackLevel * 1.4f, 0.1f);
		}

		if( ! BaseSceneManager<Gameplay>.Instance.IsPaused() )
        {
			RefreshCells();
			UpdateBlocks();
			CheckField();
		}
	}

	void UpdateBlocks()
	{
		foreach (Block block in Blocks)
		{
			block.CustomUpdate();
		}

		// Removal happens after the update loop because removing from Blocks inside that foreach
		// would throw.
		foreach (Block block in BlocksToRemove)
		{
			Blocks.Remove(block);
			Destroy(block.gameObject);
		}
		BlocksToRemove.Clear();
	}
	
	public void RefreshCells()
    {
		Cells.Clear();
		Cells.AddRange(GetComponentsInChildren<Cell>());
	}

	public void RefreshBlocks()
	{
		// Adds each scene Block not already in Blocks and points every one at this tower.
		Block[] bl = FindObjectsOfType<Block>();
		foreach (Block block in bl)
		{
			block.mainBlock = this;
			if (!Blocks.Contains(block))
			{
				Blocks.Add(block);
			}
		}
	}

	/// <summary>
	/// Runs only while checkfield is set and then clears it. A cell of a kinematic block falls in
	/// layer i when |y − (3.1 i + 1.8)| &lt; 0.3; for example, y = 8.0 gives layer 2. A cell within
	/// 0.1 of a slot already counted is destroyed. currentStackLevel rises to the highest layer
	/// index found.
	/// </summary>
	public void RefreshGeneration()
	{
		if (checkfield)
		{
			cubePositions.Clear();
			RefreshCells();
			cubeNaturalPositions.Clear();
			checkfield = false;
			foreach (Cell c in Cells)
			{
				Block block = c.GetComponentInParent<Block>();
				if (block && block.isKinematic)
				{
					for (int i = 0; i < 20 && c; i++)
					{
						float height = Mathf.Abs(c.transform.position.y - i * 3.1f - 1.8f);
						Vector3 pos = c.transform.position;
						
						// Cells below zero are destroyed at once; DestroyImmediate is used so the
						// next RefreshCells no longer sees them, and the scan of a destroyed cell stops.
						if (pos.y < 0)
                        {
							c.transform.parent = null;
							c.GetComponent<BoxCollider>().enabled = false;
							DestroyImmediate(c.gameObject);
							Debug.Log("!!!!! HUJ < 0 !!!!!!");
							block.RefreshCells();
						}						
						
						// Two cells at one world spot give the same projection, so the 0.1 test
						// below finds overlaps.
						Vector3 relativePos = GetRelativePosition(pos);

						if (height < 0.3f)
						{
							bool contains = false;					
							foreach (Vector3 positionInList in cubePositions)
							{
								if ((positionInList - relativePos).magnitude < 0.1f)
								{
									c.transform.parent = null;
									c.GetComponent<BoxCollider>().enabled = false;
									DestroyImmediate(c.gameObject);
									contains = true;
									block.RefreshCells();
									Debug.Log("!!!!! HUJ !!!!!!");
									break;
								}
							}

							if (!contains)
							{
								
								cubeNaturalPositions.Add(c.transform.position);
								if (c.GetComponentInParent<Block>().isKinematic)
								{
									// The stack level only grows here; CheckField lowers it by one
									// per cleared layer.
									currentStackLevel = Mathf.Max(i, currentStackLevel);
								}
								CellsToRemove[i].Add(c);
								cubePositions.Add(relativePos);
							}
						}
					}
				}
			}
			// Drops the cells destroyed above, so nothing reads them this frame.
			RefreshCells();
		}
	}

	/// <summary>
	/// Scans layers bottom-up and clears at most one per call because of the break. Nine cells
	/// count as full and earn 9 points. The sound depends on combo levels 0 to 5, and any other
	/// level plays goodSound.
	/// </summary>
	private void CheckField()
	{
		RefreshGeneration();

		for (int i = 0; i < 20; i++)
		{
			if (CellsToRemove[i].Count >= 9)
			{
				ps.Play();
				BaseSceneManager<Gameplay>.Instance.ScoreEarned(9);

				if (generator.GetCurrentComboLevel() == 0)
                {
					goodSound.Play();
				}
				else if (generator.GetCurrentComboLevel() == 1)
                {
					goodGoodSound.Play();
				}
				else if (generator.GetCurrentComboLevel() == 2)
                {
					goodGoodGoodSound.Play();
				}
				else if (generator.GetCurrentComboLevel() == 3)
				{
					goodG4.Play();
				}
				else if (generator.GetCurrentComboLevel() == 4)
				{
					goodG5.Play();
				}
				else if (generator.GetCurrentComboLevel() == 5)
				{
					goodG6.Play();
				}
				else
				{
					goodSound.Play();
				}

				// The counter advances after ps.Play and the sound, so both use the combo level
				// from before this clear.
				generator.IterateComboCounter();
				// Each cleared cell makes its block non-kinematic. If that block has cells both
				// above and below the cell (0.1 margin), the upper cells move to a new block, so
				// the two parts fall separately. The cell is then destroyed and its block's cells
				// refreshed.
				foreach (Cell c in CellsToRemove[i])
				{
					if (c.transform.parent && c.transform.parent.GetComponent<Block>())
					{
						c.transform.parent.GetComponent<Block>().isKinematic = false;
					}
					//If block contains groups of cells which are not connected by height
					Block block = c.GetComponentInParent<Block>();
					Cell[] cells = block.GetComponentsInChildren<Cell>();
					List<Cell> cellsUpper = new List<Cell>();
					List<Cell> cellsLower = new List<Cell>();
					foreach (Cell cell in cells) {
						if(cell.transform.position.y > c.transform.position.y + 0.1f)
						{
							cellsUpper.Add(cell);
						} 
						else if(cell.transform.position.y < c.transform.position.y - 0.1f)
						{
							cellsLower.Add(cell);
						}
					}
					if(cellsUpper.Count > 0 && cellsLower.Count > 0)
					{
						var newBlock = Instantiate(this.block, block.transform.position, block.transform.rotation);
						newBlock.GetComponent<Block>().ScoreEarned = true;
						newBlock.GetComponent<Block>().isActivated = true;

						newBlock.transform.SetParent(transform);

						foreach (Cell newBlockCell in cellsUpper)
						{
							// Setting transform.parent keeps world positions, so the moved cells
							// do not jump.
							newBlockCell.transform.parent = newBlock.transform;
						}
						Block.SetLayerRecursively(newBlock, 0);
						newBlock.GetComponent<Block>().isKinematic = false;
						newBlock.GetComponent<Block>().velocity = generator.GetFallSpeed();
						newBlock.GetComponent<Block>().mainBlock = this;
						Blocks.Add(newBlock.GetComponent<Block>());
						newBlock.GetComponent<Block>().RefreshCells();
					}
					cellsUpper.Clear();
					cellsLower.Clear();
					

					c.GetComponent<BoxCollider>().enabled = false;
					c.transform.parent = null;
					DestroyImmediate(c.gameObject);
					block.RefreshCells();
				}

				// Every block under the tower is released at the normal fall speed and set to
				// layer 0, so blocks above the gap drop.
				Block[] blocks = gameObject.GetComponentsInChildren<Block>();
				foreach (Block block in blocks)
				{
					block.isKinematic = false;
					block.velocity = generator.GetFallSpeed();
					Block.SetLayerRecursively(block.gameObject, 0);
				}
				
				// Forces a full rescan next frame, restarts the rest timer and lowers the stack
				// level for the removed layer.
				checkfield = true;
				stoppedCounter = 0;
				RefreshCells();
				currentStackLevel--;
				break;
			}
		}

		// Emptied every call, because RefreshGeneration rebuilds them only when checkfield is set.
		for (int i = 0; i < 20; i++)
		{
			CellsToRemove[i].Clear();
		}

		// True only if every block in Blocks is kinematic; an empty list counts as stopped.
		allStopped = true;
		foreach (Block b in Blocks)
		{
			if (!b.isKinematic)
				allStopped = false;
		}

		if (allStopped && stoppedCounter == 0)
        {
			checkFieldOnce = true;
		}

		if (allStopped)
		{
			stoppedCounter += Time.deltaTime;
			if (stoppedCounter >= 0.01f && checkFieldOnce)
			{
				checkfield = true;
				checkFieldOnce = false;
			}
		}
		else
		{
			stoppedCounter = 0.0f;
		}

		// After more than 0.11 s of rest, with no pending rescan and no rotation running, the
		// field is rescanned and a new piece spawned. Resetting the timer means another 0.11 s of
		// rest is needed before the next spawn.
		if (stoppedCounter > 0.11f && !checkfield && swipeCoroutine is null)
        {
			checkfield = true;
			RefreshGeneration();
			generator.Generate();
			stoppedCounter = 0.0f;
		}
	}

	/// <summary>
	/// A press records where and when it started. While held, each frame measures pointer speed
	/// since the last frame: above swipeSpeed it queues one rotation, and held past tapMinDuration
	/// it fast-drops pieces. A release with short travel and neither outcome also counts as a tap.
	/// The swiped and tapped flags limit each press to one outcome.
	/// </summary>
	void UpdateInput()
	{
		if (Input.GetMouseButtonDown(0))
		{
            downTouchPos = Input.mousePosition;
            downTouchTime = Time.time;
            lastTouchPos = Input.mousePosition;
            swiped = false;
            tapped = false;
		}

        if (Input.GetMouseButton(0) && !swiped && !tapped)
		{
            // On the press frame, lastTouchPos has just been set, so delta is 0 and no swipe
            // starts.
            float delta = (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0) - new Vector3(lastTouchPos.x, lastTouchPos.y, 0)).magnitude;
			float timeDelta = Time.time - lastTouchTime;
            float speed = delta / timeDelta;
			
            float dir = Mathf.Sign(Input.mousePosition.x - lastTouchPos.x);

            // Vertical drags count as +1 when moving up on the right half or down on the left
            // half, otherwise -1. For example, dragging up at x 900 on a 1080-wide screen gives
            // +1.
            if (Mathf.Abs(Input.mousePosition.y - lastTouchPos.y) > Mathf.Abs(Input.mousePosition.x - lastTouchPos.x))
            {
                if ((Input.mousePosition.y > lastTouchPos.y && Input.mousePosition.x > Screen.width / 2f) || (Input.mousePosition.y < lastTouchPos.y && Input.mousePosition.x < Screen.width / 2f))
                {
                    dir = 1;
                }
                else
                {
                    dir = -1;
                }
            }

            lastTouchPos = Input.mousePosition;
			lastTouchTime = Time.time;



			if (speed > swipeSpeed)
			{
				if (dir > 0)
				{
					swipeStack.Add(1);
					swiped = true;
				}
				else if (dir < 0)
				{
					swipeStack.Add(-1);
					swiped = true;
				}
			}

			// Only parentless blocks are sped up; blocks under the tower keep their velocity.
			if (Time.time - downTouchTime >= tapMinDuration)
            {
				Block[] blocks = FindObjectsOfType<Block>();
				foreach (Block block in blocks)
				{
					if (block.transform.parent == null)
					{
						block.velocity = generator.GetFastFallSpeed();
					}
				}
				Gameplay.Instance.TutorialTap();
				tapped = true;
			}
			
		}

		if (Input.GetMouseButtonUp(0))
		{
            lastTouchPos = new Vector2(0, 0);
            lastTouchTime = 0;
            float length = (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0) - new Vector3(downTouchPos.x, downTouchPos.y, 0)).magnitude;
            if (length < tapMaxLength && !swiped && !tapped)
            {
				Block[] blocks = FindObjectsOfType<Block>();
				foreach (Block block in blocks)
				{
					if (block.transform.parent == null)
					{
						block.velocity = generator.GetFastFallSpeed();
					}
				}
				Gameplay.Instance.TutorialTap();
			}
		}

		// Left arrow queues 1 (MoveRight) and right arrow queues -1 (MoveLeft).
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			swipeStack.Add(1);
		}

		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			swipeStack.Add(-1);
		}

		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			Block[] blocks = FindObjectsOfType<Block>();
			foreach (Block block in blocks)
			{
				if (block.transform.parent == null)
				{
					block.velocity = generator.GetFastFallSpeed();
				}
			}
			Gameplay.Instance.TutorialTap();
		}

		if (swipeStack.Count > 0 && swipeCoroutine is null)
		{
			if (waitForOneFrame == 2)
			{         
				waitForOneFrame = 0;
				int direction = swipeStack[0];
				swipeStack.RemoveAt(0);				
				swipeCoroutine = StartCoroutine(direction < 0 ? MoveLeft() : MoveRight());
				if (direction < 0) Gameplay.Instance.TutorialSwipeLeft(); else Gameplay.Instance.TutorialSwipeRight();
				swipeSound.Play();
			}
			waitForOneFrame++;
		}
		
	}

	/// <summary>
	/// Finds the target by rotating -90° about y and back, then lerps as angle advances by
	/// GetRotationSpeed degrees per second. At 500°/s a turn takes about 0.18 s. It snaps to the
	/// exact target and clears swipeCoroutine so queued swipes and spawning can continue.
	/// </summary>
	IEnumerator MoveRight()
    {
		float angle = 0;

		Quaternion baseRot = transform.rotation;
		transform.Rotate(new Vector3(0f, -90f, 0f));
		Quaternion targetRot = transform.rotation;
		transform.Rotate(new Vector3(0f, 90f, 0f));

		while (angle < 90) {
			angle += Time.deltaTime * GetRotationSpeed();
			transform.rotation = Quaternion.Lerp (baseRot, targetRot, Mathf.Clamp01(angle / 90.0f));
			yield return 0;
		}
		transform.rotation = targetRot;
		swipeCoroutine = null;
		yield break;
	}

    /// <summary>
    /// Mirror of MoveRight with a +90° target; it also clears swipeCoroutine when done.
    /// </summary>
    IEnumerator MoveLeft()
    {
        float angle = 0;

		Quaternion baseRot = transform.rotation;
		transform.Rotate(new Vector3(0f, 90f, 0f));
		Quaternion targetRot = transform.rotation;
		transform.Rotate(new Vector3(0f, -90f, 0f));

		while (angle < 90)
        {
            angle += Time.deltaTime * GetRotationSpeed();
            transform.rotation = Quaternion.Lerp (baseRot, targetRot, Mathf.Clamp01(angle / 90.0f));
            yield return 0;
        }

        transform.rotation = targetRot;
        swipeCoroutine = null;
        yield break;
    }

    public List<Vector3> GetCubePositions()
    {
		return cubePositions;
    }

	/// <summary>
	/// 500°/s plus 250 per difficulty step; for example, difficulty 2 gives 1000°/s.
	/// </summary>
	private float GetRotationSpeed()
    {
		return 500 + generator.difficulty * 250;
	}

	/// <summary>
	/// Projects onto the tower's right, up and forward axes, measured from the world origin.
	/// </summary>
	Vector3 GetRelativePosition(Vector3 position)
	{
		return new Vector3(Vector3.Dot(position, transform.right), Vector3.Dot(position, transform.up), Vector3.Dot(position, transform.forward));
	}
}
