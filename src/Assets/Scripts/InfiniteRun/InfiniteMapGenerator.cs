/*
 * Builds an endless side-scrolling course ahead of the character and recycles it behind.
 * StartGenerator starts a coroutine that runs each frame. It lays random blocks up to
 * GeneratorLimit and fills backgrounds and water animations to match. When a map's block area
 * reaches its expected length, the map is closed with a tunnel and a water strip, episode and
 * difficulty advance, and the map's time limit and start/end positions are queued. After the first
 * map, a second coroutine returns objects behind CollectorLimit to their pools every frame; Reset
 * stops both coroutines and hands everything back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InfiniteRun 
{
	public class InfiniteMapGenerator : MonoBehaviour
	{
		#region Variables
		
		/// <summary>
		/// A block's Length is multiplied by this to get its world width, so a block of Length 2 is
		/// 50 units wide.
		/// </summary>
		private const float BlockWidthFactor = 25f;
		/// <summary>
		/// Map n, counting from zero, needs at least 150 + 60n units of blocks: 150 for the first
		/// map, 210 for the second.
		/// </summary>
		private const float MapLengthMinimum = 150;
		private const float MapLengthIncrementAmount = 60;
		private const float BackgroundLength = 56.78f;
		private const float ForegroundLength = 384.6f;
		/// <summary>
		/// These are full widths, and the code uses halves to place centres; EnteranceLength is
		/// 17.289 and TunnelLength is 34.198.
		/// </summary>
		private const float EnteranceLength = 8.6445f * 2;
		private const float TunnelLength = 17.099f * 2;
		private const float WaterHeight = 10.5f;
		private const float WaterPositionY = -6.677718f;
		private const float WaterAnimLength = 12.239f;
		
		/// <summary>
		/// Ranges for the random y offset and the x/y scale given to each water animation instance.
		/// </summary>
		private const float WaterAnimPositionYMax = -0.31f;
		private const float WaterAnimPositionYMin = -0.91f;
		private const float WaterAnimScaleXMax = 1.155787f;
		private const float WaterAnimScaleXMin = 0.6657457f;
		private const float WaterAnimScaleYMax = 0.9460108f;
		private const float WaterAnimScaleYMin = 0.6657457f;

		/// <summary>
		/// Seconds of time limit per unit of section length.
		/// </summary>
		private const float TimeConstant = 0.13f;
		
		/// <summary>
		/// Upper cap for currentDifficultyMax, which rises by one for each finished map.
		/// </summary>
		private const int DifficultyLimitMax = 10;

		/// <summary>
		/// Where the entrance is placed; its x also fixes the starting offsets in
		/// InitLastPositionValues.
		/// </summary>
		private readonly Vector3 MapStartingPoint = new Vector3(-36f, -1.2f, 10f);

	    /// <summary>
	    /// Indexed by episode minus one, so it needs at least as many entries as EpisodeCount; it
	    /// colours tunnel lights and the water strip.
	    /// </summary>
	    private readonly Color[] episodeColors = new []
	    {
            new Color(0f, 150f/255, 220f/255, 1f),
            new Color(0f, 153f/255, 51f/255, 1f),
	        new Color(1f, 0f, 0f, 1f)
	    };

	    /// <summary>
	    /// Same indexing as episodeColors, used to tint the water animations.
	    /// </summary>
	    private readonly Color[] episodeWaterAnimColors = new []
	    {
            new Color(9f/255, 208f/255, 1f, 1f),
            new Color(0f, 170f/255, 51f/255, 1f),
	        new Color(254f/255, 84f/255, 0f, 1f)
	    };

		[SerializeField]
		private GameObject backgroundPatternPrefab;
		[SerializeField]
		private GameObject foregroundPatternPrefab;
		[SerializeField]
		private GameObject enterancePrefab;
		[SerializeField]
		private GameObject tunnelPrefab;
		[SerializeField]
		private GameObject waterPrefab;
		[SerializeField]
		private GameObject waterAnimPrefab;

		[SerializeField]
		private InfiniteBlockProvider BlockProvider;

		/// <summary>
		/// Pools created in InitObjectProviders on the first generation run; they are null until
		/// then.
		/// </summary>
		private InfiniteMapObjectProvider backgroundProvider;
		private InfiniteMapObjectProvider enteranceProvider;
		private InfiniteMapObjectProvider tunnelProvider;
		private InfiniteMapObjectProvider waterProvider;
		private InfiniteMapObjectProvider waterAnimProvider;

		/// <summary>
		/// Objects kept in the order they were placed, left to right, so the collector can stop at
		/// the first one still ahead of its limit.
		/// </summary>
		private LinkedList<GameObject> generatedBackgrounds;
		private LinkedList<GameObject> generatedTunnels;
		private LinkedList<GameObject> generatedWaters;
		private LinkedList<GameObject> generatedWaterAnims;
	    private LinkedList<InfiniteBlock> generatedBlocks;
		private GameObject generatedEntrance;

		/// <summary>
		/// Right edges up to which blocks, backgrounds and water animations have been laid so far.
		/// </summary>
		private float generatedBackgroundLastPosition;
		private float generatedBlockLastPosition;
		private float generatedWaterAnimLastPosition;
		
		/// <summary>
		/// Left end of the water strip for the map being built; GenerateWater moves it to each
		/// tunnel's middle.
		/// </summary>
		private float currentlyGeneratedMapStartPosition;
		/// <summary>
		/// One-based episode index that wraps back to 1 after EpisodeCount.
		/// </summary>
		private int currentlyGeneratingEpisode = 1;
		private int generatedMapCount = 0;
		/// <summary>
		/// Set by GenerateBlocks once the block area is long enough; GenerateMap acts on it and
		/// clears it.
		/// </summary>
		private bool finishedCurrentMap = false;
		
		/// <summary>
		/// Block length laid so far in the current map, and the input to the difficulty curve, so
		/// difficulty starts over with each map.
		/// </summary>
		private float currentBlockAreaLength = 0;
		private float expectedBlockAreaLength = MapLengthMinimum;
		private int currentDifficultyMin = 0;
		private int currentDifficultyMax = 5;
        /// <summary>
        /// One value is pushed per finished map, computed from the next map's expected length; the
        /// first is 210 * 0.13 = 27.3 seconds.
        /// </summary>
        private Queue<float> mapTimeLimits;
	    public float CurrentTimeLimit;

        /// <summary>
        /// Each tunnel pushes one end (the block edge before it) and one start (the edge after it).
        /// </summary>
        private Queue<float> mapStartPositions;
        private Queue<float> mapEndPositions;
        public float CurrentMapStart;
        public float CurrentMapEnd;

		/// <summary>
		/// Blocks are laid while their right edge is below character x plus the current map's
		/// expected length plus one tunnel; at x 0 during the first map that limit is 184.198.
		/// </summary>
		private float GeneratorLimit { get { return QuadaLia.Instance.CharacterController.transform.position.x + this.expectedBlockAreaLength + TunnelLength; } }
		/// <summary>
		/// Objects left of character x minus the latest finished map's length and one tunnel are
		/// recycled; with one map done and x at 300 the limit is 300 - 184.198 = 115.802.
		/// </summary>
		private float CollectorLimit { get { return QuadaLia.Instance.CharacterController.transform.position.x - (MapLengthMinimum + MapLengthIncrementAmount * (this.generatedMapCount - 1) + TunnelLength); } }

		/// <summary>
		/// True while CollectPreviousMaps is running, so GenerateMap starts it only once.
		/// </summary>
		private bool collecting;

		#endregion

		#region Public

		/// <summary>
		/// Started by name because StopCoroutine(string) only stops coroutines that were started
		/// with the string overload.
		/// </summary>
		public void StartGenerator()
		{
			StartCoroutine("GenerateMap");
		}

		public void StopGenerator()
		{
			StopCoroutine("GenerateMap");
		}

		/// <summary>
		/// Needs the providers, lists and queues made by the first GenerateMap run, which are null
		/// before it. Resetting generatedMapCount to 0 makes the next StartGenerator rerun the
		/// whole init path, including the entrance.
		/// </summary>
		public void Reset()
		{
			this.StopGenerator();
			this.StopCollector();
			
			// Store all map objects
			this.backgroundProvider.StoreAllObjects();
			this.enteranceProvider.StoreAllObjects();
			this.tunnelProvider.StoreAllObjects();
			this.waterProvider.StoreAllObjects();
			this.waterAnimProvider.StoreAllObjects();
			
			this.generatedBackgrounds.Clear();
			this.generatedTunnels.Clear();
			this.generatedWaters.Clear();
			this.generatedWaterAnims.Clear();
			this.mapTimeLimits.Clear();
            this.mapStartPositions.Clear();
            this.mapEndPositions.Clear();

		    // Blocks go back through BlockProvider rather than a map object provider, so they are
		    // drained separately.
		    while (this.generatedBlocks.Count > 0)
		    {
		        this.BlockProvider.StoreBlock(this.generatedBlocks.First.Value);
                this.generatedBlocks.RemoveFirst();
		    }

			this.generatedEntrance = null;
			
		    this.generatedMapCount = 0;
			this.expectedBlockAreaLength = MapLengthMinimum;
			this.currentlyGeneratingEpisode = 1;
			this.currentDifficultyMax = 5;
			this.currentDifficultyMin = 0;
			this.finishedCurrentMap = false;
			this.currentBlockAreaLength = 0;
		}

		/// <summary>
		/// Does nothing if no limit is queued; values come out in the order their maps were
		/// finished.
		/// </summary>
		public void UpdateTimeLimit()
		{
		    if (mapTimeLimits != null && mapTimeLimits.Count > 0)
		    {
		        this.CurrentTimeLimit = this.mapTimeLimits.Dequeue();
		    }
		}

        public void UpdateMapStartEndPositions()
        {
            // A start is dequeued only while two or more are waiting, so the newest start always
            // stays queued; ends are dequeued whenever any are present.
            if (mapStartPositions != null && mapStartPositions.Count > 1)
            {
                this.CurrentMapStart = this.mapStartPositions.Dequeue();
            }

            if (mapEndPositions != null && mapEndPositions.Count > 0)
            {
                this.CurrentMapEnd = this.mapEndPositions.Dequeue();
            }
        }

		#endregion

		#region Private

		private void InitObjectProviders()
		{
			// The second argument is how many inactive instances to prebuild; more are
			// instantiated on demand.
			this.backgroundProvider = new InfiniteMapObjectProvider(this.backgroundPatternPrefab, 12);
			this.enteranceProvider = new InfiniteMapObjectProvider(this.enterancePrefab);
			this.tunnelProvider = new InfiniteMapObjectProvider(this.tunnelPrefab, 3);
			this.waterProvider = new InfiniteMapObjectProvider(waterPrefab, 2);
			this.waterAnimProvider = new InfiniteMapObjectProvider(this.waterAnimPrefab, 56);
		}
		
		private void InitObjectLists()
		{
			this.generatedBackgrounds = new LinkedList<GameObject>();
			this.generatedTunnels = new LinkedList<GameObject>();
			this.generatedWaters = new LinkedList<GameObject>();
			this.generatedWaterAnims = new LinkedList<GameObject>();
            this.generatedBlocks = new LinkedList<InfiniteBlock>();
		}

		/// <summary>
		/// -36 minus half the entrance gives -44.6445, where backgrounds, water animations and the
		/// first water strip begin; blocks begin at the entrance's right edge, -27.3555.
		/// </summary>
		private void InitLastPositionValues()
		{
			// First enterance -> 8.6445 for background
			// Blocks has two entrance width
			float offset = this.MapStartingPoint.x - EnteranceLength/2;
			this.generatedBlockLastPosition = offset + EnteranceLength;
            this.generatedBackgroundLastPosition = offset;
            this.generatedWaterAnimLastPosition = offset;
			this.currentlyGeneratedMapStartPosition = offset;
		}

		private void StopCollector()
		{
			StopCoroutine("CollectPreviousMaps");
			this.collecting = false;
		}

		/// <summary>
		/// Both bounds rise by one per finished map; max stops at 10 and min is held at or below
		/// max, so after ten maps both are 10.
		/// </summary>
		private void UpdateDifficultyLimits()
		{
			++this.currentDifficultyMax;
			if (this.currentDifficultyMax > DifficultyLimitMax)
				this.currentDifficultyMax = DifficultyLimitMax;

			++this.currentDifficultyMin;
			
			if (this.currentDifficultyMin > this.currentDifficultyMax)
				this.currentDifficultyMin = this.currentDifficultyMax;
		}
		
		private void UpdateEpisodeIndex()
		{
			this.currentlyGeneratingEpisode++;
			if (this.currentlyGeneratingEpisode > QuadaLia.Instance.InfiniteRunnerController.EpisodeCount)
				this.currentlyGeneratingEpisode = 1;
		}

		/// <summary>
		/// Turns block length laid so far into a level with round(1.4 * (sin((x-40)/24) +
		/// (x-40)/172 + 1.35)), clamped to the current min/max. At 0 this gives round(0.17) = 0; at
		/// 200 it gives round(3.72) = 4, which the first map's max of 5 keeps.
		/// </summary>
		private int GetDifficultyByPositionOnXAxis(float positionX)
		{
			positionX -= 40;
			
			// We can change difficulty by tweaking this function here.
			int currentDifficultyLevel = (int)Mathf.Round(1.4f*(Mathf.Sin(positionX / 24f) + positionX / 172f + 1.35f));

			if (currentDifficultyLevel > this.currentDifficultyMax)
			    currentDifficultyLevel = this.currentDifficultyMax;
			else if (currentDifficultyLevel < this.currentDifficultyMin)
			    currentDifficultyLevel = this.currentDifficultyMin;

			return currentDifficultyLevel;
		}

		#endregion
		
		#region Map Generation

		// NOTE: This method runs in a loop until the generator is stopped.
		private IEnumerator GenerateMap()
		{
            // The queues are created lazily and kept across restarts; Reset only empties them.
            if (mapTimeLimits == null)
            {
                mapTimeLimits = new Queue<float>();
            }

            if (mapStartPositions == null)
            {
                mapStartPositions = new Queue<float>();
            }

            if (mapEndPositions == null)
            {
                mapEndPositions = new Queue<float>();
            }

			// Pools, lists, positions and the entrance are set up only on a fresh start or after
			// Reset.
			if (this.generatedMapCount == 0)
			{
				InitObjectProviders();
				InitObjectLists();
				InitLastPositionValues();
				GenerateEntrance();
			}
			
			// Blocks go first because backgrounds and water animations fill up to the block edge
			// they set. The tunnel and water follow in the same frame in which the blocks reached
			// the map length.
			while (true)
			{
				GenerateBlocks();
				GenerateBackground();
				GenerateWaterAnimations();
			
			    if (this.finishedCurrentMap)
			    {
			        GenerateTunnel();
			        GenerateWater();

			        UpdateEpisodeIndex();
			        UpdateDifficultyLimits();
			
			        this.generatedMapCount++;
			        // Grows with each map: 210 after the first, 270 after the second.
			        this.expectedBlockAreaLength = MapLengthMinimum + (MapLengthIncrementAmount * this.generatedMapCount);
			            
			        this.currentBlockAreaLength = 0f;

			        this.mapTimeLimits.Enqueue(this.expectedBlockAreaLength * TimeConstant);
			            
			        // The first limit moves into CurrentTimeLimit at once; later ones wait for
			        // UpdateTimeLimit.
			        if (this.generatedMapCount == 1)
			        {
			            UpdateTimeLimit();
			        }
			            
			        this.finishedCurrentMap = false;
			        
					// Start collecting terrain
					if (!this.collecting)
						StartCoroutine("CollectPreviousMaps");
			    }
				
				// Yields one frame per pass, so generation keeps pace with the character without
				// blocking.
				yield return null;
			}
		}
		
		private void GenerateEntrance()
		{
			this.generatedEntrance = enteranceProvider.GetNewObject();
			this.generatedEntrance.transform.position = this.MapStartingPoint;
			// The entrance is centred at -36, so the map starts at its right edge, -27.3555, the
			// same point where the first block goes.
			this.CurrentMapStart = this.MapStartingPoint.x + (EnteranceLength / 2);
			this.generatedEntrance.SetActive(true);
		}
		
		/// <summary>
		/// Adds blocks left to right until GeneratorLimit or the map length is reached. The last
		/// block can overshoot the expected length, and the loop stops right after it so the tunnel
		/// sits directly behind it. Each block's difficulty comes from the length laid before it.
		/// </summary>
		private void GenerateBlocks()
		{
            if (!(this.generatedBlockLastPosition < this.GeneratorLimit)) return;

            while (this.generatedBlockLastPosition < this.GeneratorLimit)
            {
                var currentDifficultyLevel = this.GetDifficultyByPositionOnXAxis(this.currentBlockAreaLength);

                var randomBlock = this.BlockProvider.GetRandomBlock(this.currentlyGeneratingEpisode, currentDifficultyLevel);
                var blockWidth = randomBlock.Length * BlockWidthFactor;
                randomBlock.transform.parent = transform.parent;
                // Blocks are centred on their position, so each one sits half its width to the
                // right of the last edge.
                randomBlock.transform.position = new Vector3(this.generatedBlockLastPosition + blockWidth / 2, 0f);

                this.currentBlockAreaLength += blockWidth;
                this.generatedBlockLastPosition += blockWidth;
                this.generatedBlocks.AddLast(randomBlock);
                randomBlock.gameObject.SetActive(true);

                if (this.currentBlockAreaLength < this.expectedBlockAreaLength) continue;
                
                this.finishedCurrentMap = true;
                break;
            }
		}

		/// <summary>
		/// Centred on the next TunnelLength after the last block. Entrance lights take the finished
		/// episode's colour and exit lights take the next one's, wrapping to 1 like
		/// UpdateEpisodeIndex, which runs after this call.
		/// </summary>
		private void GenerateTunnel()
		{
			var tunnel = this.tunnelProvider.GetNewObject().GetComponent<InfiniteTunnel>();
			tunnel.transform.position = new Vector3(this.generatedBlockLastPosition + TunnelLength / 2, 0f);
            mapEndPositions.Enqueue(this.generatedBlockLastPosition);
            mapStartPositions.Enqueue(this.generatedBlockLastPosition + TunnelLength);
		    var tunnelExitEpisodeIndex = this.currentlyGeneratingEpisode + 1;
		    if (tunnelExitEpisodeIndex > QuadaLia.Instance.InfiniteRunnerController.EpisodeCount)
		        tunnelExitEpisodeIndex = 1;

		    tunnel.ChangeTunnelEntranceColor(this.episodeColors[this.currentlyGeneratingEpisode - 1]);
			tunnel.ChangeTunnelExitColor(this.episodeColors[tunnelExitEpisodeIndex - 1]);
            tunnel.ShowBanana();
			
			// Moving the block edge past the tunnel makes the next map's blocks start after it.
			this.generatedBlockLastPosition += TunnelLength;
			this.generatedTunnels.AddLast(tunnel.gameObject);
			tunnel.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Lays background tiles every 56.78 units until they cover the block edge, so the last
		/// tile may reach past it.
		/// </summary>
		private void GenerateBackground()
		{
			while (this.generatedBackgroundLastPosition < this.generatedBlockLastPosition)
			{
				var background = backgroundProvider.GetNewObject();
				background.transform.position = new Vector3(this.generatedBackgroundLastPosition, 0);
				this.generatedBackgrounds.AddLast(background);
				background.SetActive(true);
				
				this.generatedBackgroundLastPosition += BackgroundLength;
			}
		}
		
		private void GenerateForeground()
		{
			
		}
		
		/// <summary>
		/// Stretches one water strip from the previous tunnel's middle (or the starting offset) to
		/// this tunnel's middle, tinted with the finished episode's colour. It must run after
		/// GenerateTunnel, since it reads the block edge already moved past the tunnel.
		/// </summary>
		private void GenerateWater()
		{
			var water = this.waterProvider.GetNewObject();
			var halfTunnel = TunnelLength / 2;
			var waterRightLimit = this.generatedBlockLastPosition - halfTunnel;
			var waterXScale = waterRightLimit - this.currentlyGeneratedMapStartPosition;
			water.transform.position = new Vector3(waterRightLimit - waterXScale / 2, WaterPositionY);
			water.transform.localScale = new Vector3(waterXScale * 1.995339f, WaterHeight, 1f);

		    var waterSprite = water.GetComponent<SpriteRenderer>();
            waterSprite.color = this.episodeColors[this.currentlyGeneratingEpisode - 1];

			this.generatedWaters.AddLast(water);
			water.SetActive(true);

			this.currentlyGeneratedMapStartPosition = waterRightLimit;
		}

		/// <summary>
		/// Places animations every 12.239 units up to the middle of a tunnel following the current
		/// block edge, each with a random y offset and scale. Each one is tinted in the current
		/// episode's colour after activation, with ChangeColorOnStart turned off.
		/// </summary>
		private void GenerateWaterAnimations()
		{
		    while (this.generatedWaterAnimLastPosition < this.generatedBlockLastPosition + TunnelLength / 2)
		    {
		        var waterAnim = this.waterAnimProvider.GetNewObject();

		        var animator = waterAnim.GetComponent<SkeletenRendererOptimizer>();
		        animator.MainCamera = QuadaLia.Instance.InfiniteRunnerController.Camera.transform;
		        
		        waterAnim.transform.position = new Vector3(this.generatedWaterAnimLastPosition, -5.177718f + Random.Range(WaterAnimPositionYMin, WaterAnimPositionYMax));
		        waterAnim.transform.localScale = new Vector3(Random.Range(WaterAnimScaleXMin, WaterAnimScaleXMax), Random.Range(WaterAnimScaleYMin, WaterAnimScaleYMax), 1f);
		        
		        this.generatedWaterAnims.AddLast(waterAnim);
		        waterAnim.SetActive(true);

                var waterController = waterAnim.GetComponent<SkeletonColorChanger>();
		        waterController.ChangeColorOnStart = false;
                waterController.ChangeColor(this.episodeWaterAnimColors[this.currentlyGeneratingEpisode-1]);

		        this.generatedWaterAnimLastPosition += WaterAnimLength;
		    }
		}

		#endregion

		#region Object Collection

		/// <summary>
		/// Runs every frame once started; the order of types does not matter because each type has
		/// its own list.
		/// </summary>
		private IEnumerator CollectPreviousMaps()
		{
			this.collecting = true;
			
			while (true)
			{
				CollectMapObjects(InfiniteMapObjectType.Block);
				CollectMapObjects(InfiniteMapObjectType.Background);
				CollectMapObjects(InfiniteMapObjectType.Tunnel);
				CollectMapObjects(InfiniteMapObjectType.Water);
				CollectMapObjects(InfiniteMapObjectType.WaterAnim);
				CollectMapObjects(InfiniteMapObjectType.Enterance);
				
				yield return null;
			}
		}

		/// <summary>
		/// Recycles objects from the front of a type's list while they lie behind CollectorLimit,
		/// stopping at the first one that doesn't, which relies on left-to-right order. Blocks and
		/// the single entrance are handled inside the switch and never reach the shared loop.
		/// </summary>
		private void CollectMapObjects(InfiniteMapObjectType objectType)
		{
			LinkedList<GameObject> generatedObjects = null;
			InfiniteMapObjectProvider objectProvider = null;
			
			switch (objectType)
			{
				case InfiniteMapObjectType.Block:
				    while (this.generatedBlocks.Count > 0)
				    {
				        var blockobj = this.generatedBlocks.First.Value;

				        if (blockobj.transform.position.x < this.CollectorLimit)
				        {
				            this.BlockProvider.StoreBlock(blockobj);
                            this.generatedBlocks.RemoveFirst();
				        }
				        else break;
				    }
                    return;
				case InfiniteMapObjectType.Background:
					generatedObjects = this.generatedBackgrounds;
					objectProvider = this.backgroundProvider;
					break;
				case InfiniteMapObjectType.Enterance:
					if (this.generatedEntrance != null)
					{
						if (this.generatedEntrance.transform.position.x < this.CollectorLimit)
						{
							this.enteranceProvider.StoreObject(this.generatedEntrance);
							this.generatedEntrance = null;
						}
					}
					break;
				case InfiniteMapObjectType.Tunnel:
					generatedObjects = this.generatedTunnels;
					objectProvider = this.tunnelProvider;
					break;
				case InfiniteMapObjectType.Water:
					generatedObjects = this.generatedWaters;
					objectProvider = this.waterProvider;
					break;
				case InfiniteMapObjectType.WaterAnim:
					generatedObjects = this.generatedWaterAnims;
					objectProvider = this.waterAnimProvider;
					break;
				default:
					Debug.LogError("No such map object type. Cannot collect it!");
					return;
			}

			if (generatedObjects == null || objectProvider == null)
				return;

			while (generatedObjects.Count > 0)
			{
				var tempObject = generatedObjects.First.Value;
				if (tempObject.transform.position.x < this.CollectorLimit)
				{
					objectProvider.StoreObject(tempObject);
					generatedObjects.RemoveFirst();
				}
				else break;
			}
		}

	    #endregion
	}
}
