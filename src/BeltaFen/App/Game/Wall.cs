/*
 * Keeps two columns of pooled blocks: index 0 is the bottom block and each later block sits one
 * BlockHeight higher. Awake fills both columns to their maximum, and AddNewBlock drops new blocks,
 * alternating between columns, from spawn points. The nested queue controller attaches countdowns
 * to blocks; it ticks the highest queued block each frame and, once that countdown runs out,
 * removes the block from its column and returns it to the pool. The controller reaches the columns
 * and timing settings through the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class Wall : MonoBehaviour 
    {
        //---------------------------------------------------------------------
        // Public
        //---------------------------------------------------------------------
        // --------------------------------------------------------------------
        public static Wall      Instance            =   null;
        public   GameObject     LeftColumnContainer;
        public   GameObject     RightColumnContainer;
        public GameObject       LeftShadow;
        public GameObject       RightShadow;
        /// <summary>
        /// Lower bound on a block's countdown in seconds; MaxCountingSec feeds the countdown
        /// formula in Add.
        /// </summary>
        public   int            DefaultCountingSec;
        public   int            MaxCountingSec;
        [HideInInspector]    public AudioSource CoinDropSound;
        public   int            StartWithBlocksPerColumn    =   15;
        /// <summary>
        /// Awake fills each column to its maximum, and AddNewBlock stops once both columns reach
        /// their maximum.
        /// </summary>
        public   int            MaxBlockLeft                =   20;
        public   int            MaxBlockRight               =   20;
        public   float          BlockHeight                 =   0.62f;
        [Header("Wall Rebuild Speed Settings")]
        [Range(1, 100)]
        public int BlockDestructionWaitMultiplicator = 4;
        /// <summary>
        /// Ticked from Update every frame.
        /// </summary>
        [HideInInspector] public BlockCounterQueueControllerStruct QueueController = new BlockCounterQueueControllerStruct();
        //---------------------------------------------------------------------
        // Protected
        //---------------------------------------------------------------------
        // --------------------------------------------------------------------
        private GameObject LeftNewBlockPoint;
        private GameObject LeftNewBlockEffect;
        private GameObject RightNewBlockPoint;
        private GameObject RightNewBlockEffect;
        private AudioSource AudioSource;
        [HideInInspector] public List<BlockStruct> LeftColumn =  new List<BlockStruct>();
        [HideInInspector] public List<BlockStruct> RightColumn = new List<BlockStruct>();
        // --------------------------------------------------------------------
        public	Wall() 
		{
			// Set in the constructor, so it refers to the most recently constructed Wall.
			Wall.Instance	=	this;
		}
        // --------------------------------------------------------------------
        private void Awake()
        {
            this.LeftNewBlockPoint  =   this.gameObject.transform.Find("Left New Block Point").gameObject;
            this.RightNewBlockPoint =   this.gameObject.transform.Find("Right New Block Point").gameObject;
            this.AudioSource        =   this.GetComponent<AudioSource>();
            this.CoinDropSound      =   this.gameObject.transform.Find("Drop Coin Sound").gameObject.GetComponent<AudioSource>();
            // Height restarts for each column, so block i sits at local y = i × BlockHeight; with
            // 0.62, block 3 sits at 1.86.
            float height    =   0f;
            GameObject block    =   null;
           
            for (int i = 0; i < this.MaxBlockRight; i++)
            {
                block   =   ObjectPoolManager.Instance.Acquire("Block");
                
                block.transform.parent              =   this.RightColumnContainer.transform;
                block.transform.localPosition       =   new Vector3(0, height, 0);
                this.RightColumn.Add(new BlockStruct
                {
                    GameObject      = block,
                    Rigidbody2D     = block.GetComponent<Rigidbody2D>(),
                    SpriteRenderer  = block.GetComponent<SpriteRenderer>(),
                    Block           = block.GetComponent<Block>()
                });
                height += this.BlockHeight;
            }
            
            height  =   0f;
            for (int i = 0; i < this.MaxBlockLeft; i++)
            {
                block   =   ObjectPoolManager.Instance.Acquire("Block");
                
                block.transform.parent              =   this.LeftColumnContainer.transform;
                block.transform.localPosition       =   new Vector3(0, height, 0);
                this.LeftColumn.Add(new BlockStruct
                {
                    GameObject      =   block,
                    Rigidbody2D     =   block.GetComponent<Rigidbody2D>(),
                    SpriteRenderer  =   block.GetComponent<SpriteRenderer>(),
                    Block           =   block.GetComponent<Block>()
                });

                height += this.BlockHeight;
            }

            this.UpdateSortingOrder();
        }
        // --------------------------------------------------------------------
        private void Update()
        {
            QueueController.Update();
        }
        // --------------------------------------------------------------------
        public void AddNewBlock(int number)
        {
            // Separate offsets stack the blocks made in one call above each spawn point; the
            // second right block appears 0.62 above the first.
            Vector3 leftOffset  =   Vector3.zero;
            Vector3 rightOffset =   Vector3.zero;
            this.AudioSource.Play();
            for (int i = 0; i < number; i++)
            {
                 if (this.LeftColumn.Count >= this.MaxBlockLeft && this.RightColumn.Count >= this.MaxBlockRight)
                 {
                     return;
                 }
                 // The shorter column gets the block, and ties go right. Starting from 18 and 18,
                 // three blocks go right, left, right, ending at left 19 and right 20.
                 if (this.LeftColumn.Count >= this.RightColumn.Count)
                 {
                     this.AddNewBlockToRightColumn(rightOffset);
                     rightOffset.y   +=  this.BlockHeight;
                 }
                 else
                 {
                     this.AddNewBlockToLeftColumn(leftOffset);
                     leftOffset.y    +=  this.BlockHeight;
                 }
            }
        }
        // --------------------------------------------------------------------
        public void	AddNewBlockToLeftColumn(Vector3 _offset)
        {
			GameObject block                    =   ObjectPoolManager.Instance.Acquire("Block");
			block.transform.parent              =   this.LeftColumnContainer.transform;
			// World position: the spawn point plus the offset, not a slot in the column.
			block.transform.position            =   this.LeftNewBlockPoint.transform.position + _offset;
            ObjectPoolManager.Instance.Acquire("CreateBlockEffect", block.transform.position, Quaternion.identity);
            this.LeftColumn.Add(new BlockStruct
            {
                GameObject      =   block,
                Rigidbody2D     =   block.GetComponent<Rigidbody2D>(),
                SpriteRenderer  =   block.GetComponent<SpriteRenderer>(),
                Block           =   block.GetComponent<Block>()
            });
            this.UpdateSortingOrder();
        }
        // --------------------------------------------------------------------

		public void AddNewBlockToRightColumn(Vector3 _offset)
		{
			GameObject block                    =   ObjectPoolManager.Instance.Acquire("Block");
			block.transform.parent              =   this.RightColumnContainer.transform;
			block.transform.position            =   this.RightNewBlockPoint.transform.position +_offset;
            ObjectPoolManager.Instance.Acquire("CreateBlockEffect", block.transform.position, Quaternion.identity);
            this.RightColumn.Add(new BlockStruct
            {
                GameObject      =   block,
                Rigidbody2D     =   block.GetComponent<Rigidbody2D>(),
                SpriteRenderer  =   block.GetComponent<SpriteRenderer>(),
                Block           =   block.GetComponent<Block>()
            });
            this.UpdateSortingOrder();
        }
        // --------------------------------------------------------------------
        private void UpdateSortingOrder()
        {
            // The right column gets orders from 20 upward and the left from 50, so higher blocks
            // draw over lower ones. The left column draws over the right while the right holds
            // fewer than 30 blocks.
            int counter =   20;
            for (int i = 0; i < this.RightColumn.Count; i++)
            {
                this.RightColumn[i].SpriteRenderer.sortingOrder =   counter;
                counter ++;
            }

            counter =   50;

            for (int i = 0; i < this.LeftColumn.Count; i++)
            {
                this.LeftColumn[i].SpriteRenderer.sortingOrder =   counter;
                counter ++;
            }
        }
        // --------------------------------------------------------------------
        public class BlockCounterQueueControllerStruct
        {
            public List<BlockCounterQueueStruct> BlockCounterQueue = new List<BlockCounterQueueStruct>();
            /// <summary>
            /// The column index of the front entry, refreshed by every successful Add.
            /// </summary>
            public int HighHeight;

            public bool Add(BlockCounterQueueStruct new_item)
            {
                // Returns -1 when the block is not in the column for its side, and then nothing is
                // queued.
                int index    =   this.FindBlockIndex(new_item);

                if (index == -1)
                {
                    return false;
                }
                
                // Height is the block's column index at the time it is queued; it is not updated
                // if lower blocks are removed later.
                new_item.Height =   index;

                List<BlockStruct>   blocks  =   null;
                int count                   =   0;
                if (new_item.Side == "Left")
                {
                    blocks  =   Wall.Instance.LeftColumn;
                    count   =   Wall.Instance.LeftColumn.Count;
                    new_item.BlockStruct     =   Wall.Instance.LeftColumn[index];
                }
                else
                {
                    blocks  =   Wall.Instance.RightColumn;
                    count   =   Wall.Instance.RightColumn.Count;
                    new_item.BlockStruct     =   Wall.Instance.RightColumn[index];
                }
                // Here count and blocks.Count are the same list's Count, so the result is
                // (MaxCountingSec − index) × multiplier. With MaxCountingSec 10, index 3 and
                // multiplier 4, that gives 28, so lower blocks wait longer.
                new_item.Time   =   (Wall.Instance.MaxCountingSec + 1 - (count - (blocks.Count - (index + 1)))) * Wall.Instance.BlockDestructionWaitMultiplicator;
                
                if (new_item.Time < Wall.Instance.DefaultCountingSec)
                {
                    new_item.Time   =   Wall.Instance.DefaultCountingSec;
                }

                // After the clamp above, this is reachable only when DefaultCountingSec is 0 or
                // less. The block is then removed at once and never queued.
                if (new_item.Time == 0f)
                {
                    this.Remove(new_item);
                    return false;
                }
                
                new_item.Block.TextMesh.text    = new_item.Time.ToString();

                this.BlockCounterQueue.Add(new_item);

                // OrderByDescending is stable, so entries of equal height keep their insertion
                // order.
                this.BlockCounterQueue = this.BlockCounterQueue.OrderByDescending(i => i.Height).ToList();

                this.HighHeight =   this.BlockCounterQueue[0].Height;
                return true;
            }

            public void Update()
            {
                // Countdowns freeze while air support stops time.
                if (AirSupport.Instance.StopTime)
                {
                    return;
                }
                if (this.BlockCounterQueue.Count == 0)
                {
                    return;
                }

                // Only the front entry ticks, and lower entries wait until it is gone.
                this.BlockCounterQueue[0].Time -=   Time.deltaTime;

                this.BlockCounterQueue[0].Block.TextMesh.text   =   Mathf.Ceil(this.BlockCounterQueue[0].Time).ToString();

                // A second entry at the same height, such as the matching block in the other
                // column, counts down alongside the front one.
                if (this.BlockCounterQueue.Count > 1 && this.BlockCounterQueue[1].Height == this.BlockCounterQueue[0].Height)
                {
                    this.BlockCounterQueue[1].Time -=   Time.deltaTime;
                    this.BlockCounterQueue[1].Block.TextMesh.text   =   Mathf.Ceil(this.BlockCounterQueue[1].Time).ToString();
                    if (this.BlockCounterQueue[1].Time < 0.2f)
                    {
                        // Index 1 is removed before index 0 is checked, which keeps index 0
                        // pointing at the same entry.
                        this.Remove(this.BlockCounterQueue[1], 1);
                    }
                }
                
                // Removal happens below 0.2 rather than at 0, and Ceil still shows "1" at that
                // moment.
                if (this.BlockCounterQueue[0].Time < 0.2f)
                {
                    this.Remove(this.BlockCounterQueue[0], 0);
                }
            }

            private int FindBlockIndex(BlockCounterQueueStruct find_item)
            {
                List<BlockStruct> blocks    =   null;
                if (find_item.Side == "Left")
                {
                    blocks = Wall.Instance.LeftColumn;
                }
                else
                {
                    blocks = Wall.Instance.RightColumn;
                } 
                for (int i = 0; i < blocks.Count; i++)
                {
                    // Matches by the Block component, so a block not in that side's column is not
                    // found.
                    if (blocks[i].Block.Equals(find_item.Block))
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// List.Remove on a struct compares field by field and removes the first equal entry.
            /// Add's zero-time branch calls this overload directly because that item is not in the
            /// queue.
            /// </summary>
            private void Remove(BlockCounterQueueStruct item)
            {
               
                if (item.Side == "Left")
                {
                    Wall.Instance.LeftColumn.Remove(item.BlockStruct);
                }
                else
                {
					Wall.Instance.RightColumn.Remove(item.BlockStruct);
                }
                ObjectPoolManager.Instance.Release(item.Block.gameObject);
            }

            private void Remove(BlockCounterQueueStruct item, int queue_index)
            {
                this.BlockCounterQueue.RemoveAt(queue_index);
                this.Remove(item);
            }
        }

        /// <summary>
        /// One countdown entry. Side "Left" selects the left column, and any other value selects
        /// the right.
        /// </summary>
        public class BlockCounterQueueStruct
        {
            public Block Block;
            public int Height;
            public string Side;
            public float Time;
            public BlockStruct BlockStruct;
        }
        

        /// <summary>
        /// Caches the components of one block so the lists avoid repeated GetComponent calls.
        /// </summary>
        public struct BlockStruct
        {
            public GameObject GameObject;
            public Rigidbody2D Rigidbody2D;
            public SpriteRenderer SpriteRenderer;
            public Block Block;
        }
	    // --------------------------------------------------------------------
    }
}
