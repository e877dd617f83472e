/*
 * Drives a computer-controlled ship by queuing timed steps on the base class's StateManager.
 * Whenever that queue runs dry during play, Think calls PlanNextThreeMoves. It reads the top run
 * of blocks in every column into BlockStack records and scores each block type with
 * GetDesiredWeight and ChooseTypeToUse. It then greedily picks up to three blocks and queues a
 * thinking pause with optional random drift, one seek-and-destroy per block, and a wait for
 * missiles. ShipBlockComparator reads the shared fields shipColumn, numberOfColumns and
 * wrapDistance, so these must be set before any sort. lastMatchUnfinished and lastMatchBlockType
 * carry memory from one plan to the next.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Players.Brains
{
    public sealed class AIPathingBrain : BasePlayerBrain
    {
        /// <summary>
        /// Describes the unbroken run of matching blocks at one end of a column, as gathered by
        /// PlanNextThreeMoves; Blocks holds them in scan order, from the column's last index
        /// downward.
        /// </summary>
        public class BlockStack
        {
            public BlockStack(int column)
            {
                Blocks = new List<IBlock>();
                Column = column;
                // Starts as Wildcard so that the first typed block scanned sets the stack's type;
                // until then, wildcards only add to WildCards.
                BlockType = BlockType.Wildcard;
                Depth = 0;
                WildCards = 0;
                LowestRow = 0;
            }

            public List<IBlock> Blocks { get; set; }

            public int Column { get; set; }

            /// <summary>
            /// Counts typed blocks, plus any wildcards that come after the type was set; wildcards
            /// seen before that go to WildCards instead.
            /// </summary>
            public int Depth { get; set; }

            /// <summary>
            /// Row of the front block in Blocks; the pick loop moves it to the next block's row
            /// each time a block is taken.
            /// </summary>
            public int LowestRow { get; set; }
            public int WildCards { get; set; }
            public BlockType BlockType { get; set; }

            public void ApplyDepthWeight(int overallLowest, int overallHighest)
            {
            }
        }

        private readonly AISettings settings;

        private bool roundStarted;
        private bool lastMatchWasGood;

        /// <summary>
        /// Reference column for ShipBlockComparator. During planning it moves to each picked
        /// column, so the next sort measures from the last target, and afterwards it goes back to
        /// the ship's real column.
        /// </summary>
        private int shipColumn;
        private int numberOfColumns;
        /// <summary>
        /// Half the column count; a raw column distance larger than this is measured the other way
        /// round the board.
        /// </summary>
        private float wrapDistance;

        /// <summary>
        /// Set after a plan that could not line up three blocks; the next plan then avoids
        /// lastMatchBlockType and stops after queuing one typed block.
        /// </summary>
        private bool lastMatchUnfinished;
        private BlockType lastMatchBlockType;

        /// <summary>
        /// Seeded from the factory's seed, so the delays and random drift follow that seed.
        /// </summary>
        private System.Random random;

        /// <summary>
        /// Initializes a new instance of the <see cref="AIPathingBrain"/> class.
        /// </summary>
        public AIPathingBrain(AISettings settings, IRandomHelperFactory randomHelperFactory, IPlayer player)
            : base(player)
        {
            this.settings = settings;

            this.lastMatchUnfinished = false;
            this.lastMatchBlockType = BlockType.Wildcard;

            random = RandomHelper.GetRandomFromSeed(randomHelperFactory.GetNewRandomSeed());
        }

        public override void SetSimulation(ISimulation simulation, int? position)
        {
            Simulation = simulation;
            // A ship is added only when there is no active one; -1 is passed when no position is
            // given.
            if (Simulation.Ship == null || !Simulation.Ship.IsActive)
            {
                Simulation.AddShip(position.HasValue ? position.Value : -1);
            }
        }

        public override void Think(float elapsedTime)
        {
            // Planning waits while the simulation is not playing or an initial row is still
            // pending, so the board is never read half-built.
            if (Simulation.SimulationState != SimulationState.Playing ||
                Simulation.Board.HasPendingRowToAddForInitialConfiguration)
            {
                return;
            }

            this.StateManager.Update(elapsedTime);

            // An empty queue means the previous plan has played out. Column count and wrap
            // distance are refreshed first because the comparator uses them during planning.
            if (this.StateManager.Count == 0)
            {
                numberOfColumns = Simulation.Board.NumberOfColumns;
                wrapDistance = Simulation.Board.NumberOfColumns / 2f;

                PlanNextThreeMoves(Simulation);
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear(PlayerClearReason clearReason)
        {
            base.Clear(clearReason);
            lastMatchUnfinished = false;
            lastMatchBlockType = BlockType.Wildcard;

            // Clearing roundStarted makes the next plan open with RoundStartTime rather than a
            // post-match pause.
            roundStarted = false;
            lastMatchWasGood = false;
        }

        public override float GetDelayTime(ActionType actionType)
        {
            // The base pause is PostFireTime for Fire and PostMoveTime otherwise; with probability
            // DelayChance, a uniform extra delay in [MinDelayTime, MaxDelayTime) is added.
            // Example: PostMoveTime 0.2 with no extra delay gives 0.2 × 1.15 = 0.23.
            var retVale = actionType == ActionType.Fire ? settings.PostFireTime : settings.PostMoveTime;
            if (random.NextDouble() < settings.DelayChance)
            {
                var min = settings.MinDelayTime;
                var max = settings.MaxDelayTime;

                retVale += (float)(min + random.NextDouble() * (max - min));
            }

            return retVale * 1.15f; // AI was a little too fast
        }

        /// <summary>
        /// Turns how far down the board a type reaches into a preference. rowClosest and
        /// overallClosest are divided by NumberOfRows and banded at 0.9, 0.8 and 0.5. Within each
        /// band, a direct match of three beats a match needing wildcards, which beats neither.
        /// Outside the top band, the no-match value applies only while the overall fraction is
        /// under 0.9; otherwise 0.05 stays. Example: 10 rows, rowClosest 9, canMatch gives 1;
        /// rowClosest 8, no match, overallClosest 9 gives 0.05.
        /// </summary>
        private float GetDesiredWeight(int overallClosest, int rowClosest, bool canMatch, bool canMatchWithWildcards)
        {
            float overallPercentageClosest = (float)overallClosest / Simulation.Board.NumberOfRows; //amount of board available
            float rowPercentageClosest = (float)rowClosest / Simulation.Board.NumberOfRows;          // We want to go for the top one if ugly, away from goal
            const float minimumPercentageForLowPriority = .5f; // prefer this many rows to be left to be useful
            const float minimumPercentageForMediumPriority = .8f; // prefer this many rows to be left to be serviceable, past this "save up" unless last row is wild
            const float minimumPercentageForHighPriority = .9f;

            float weight = .05f;

            if (rowPercentageClosest >= minimumPercentageForHighPriority)
            {
                if (canMatch)
                {
                    weight = 1;
                }
                else if (canMatchWithWildcards)
                {
                    weight = .95f;
                }
                else
                {
                    weight = .15f;
                }
            }
            else if (rowPercentageClosest >= minimumPercentageForMediumPriority)
            {
                if (canMatch)
                {
                    weight = .85f;
                }
                else if (canMatchWithWildcards)
                {
                    weight = 0.8f;
                }
                else if (overallPercentageClosest < minimumPercentageForHighPriority)
                {
                    weight = .4f;
                }
            }
            else if (rowPercentageClosest >= minimumPercentageForLowPriority)
            {
                if (canMatch)
                {
                    weight = .6f;
                }
                else if (canMatchWithWildcards)
                {
                    weight = .55f;
                }
                else if (overallPercentageClosest < minimumPercentageForHighPriority)
                {
                    weight = .35f;
                }
            }
            else if (canMatch)
            {
                weight = .3f;
            }
            else if (canMatchWithWildcards)
            {
                weight = .25f;
            }
            else if (overallPercentageClosest < minimumPercentageForHighPriority)
            {
                weight = .15f;
            }

            return weight;
        }

        /// <summary>
        /// Queues the pause before acting: RoundStartTime on a round's first plan, then
        /// PostGoodMatchTime or PostBadMatchTime by the previous plan's result, then a possible
        /// random drift from the ship's column.
        /// </summary>
        private void EnqueueThinkAction()
        {
            if (!roundStarted)
            {
                roundStarted = true;
                StateManager.Enqueue(PoolManager.GetNewThinking(settings.RoundStartTime));
            }
            else
            {
                StateManager.Enqueue(
                    PoolManager.GetNewThinking(lastMatchWasGood ? settings.PostGoodMatchTime : settings.PostBadMatchTime));
            }

            EnqueueNewRandomColumnMovement(random,
                Simulation.Ship.Column,
                settings.FirstRandomMovementProbability,
                settings.SecondaryRandomMovementProbability,
                settings.KnowsHowToSnap);
        }

        /// <summary>
        /// Records the outcome for the next EnqueueThinkAction, then waits for missiles to resolve
        /// before the queue can empty again.
        /// </summary>
        private void EnqueueWaitForThinkResult(bool goodMatch)
        {
            lastMatchWasGood = goodMatch;
            StateManager.Enqueue(PoolManager.GetNewWaitingForMissiles(Simulation));
        }

        private void PlanNextThreeMoves(ISimulation simulation)
        {
            // Check for an empty board
            bool boardIsEmpty = true;
            for (int i = 0; i < simulation.Board.Pieces.Count; ++i)
            {
                var piece = simulation.Board.Pieces[i];
                if (piece.IsActive && piece.PieceType == PieceType.Block)
                {
                    boardIsEmpty = false;
                    break;
                }
            }

            // With no active block there is nothing to target, so only the pause and random drift
            // are queued.
            if (boardIsEmpty)
            {
                EnqueueThinkAction();
                return;
            }

            // countOfLowestRow holds the largest row among each column's first scanned block, and
            // overallLowestRow the smallest.
            int countOfLowestRow = 0;
            int overallLowestRow = int.MaxValue;
            var blocksColumns = new List<BlockStack>(simulation.Board.Columns.Length);

            // Tallies indexed by BlockType: blocks counted under their stack's type, the largest
            // starting row per type, and leading wildcards on each type's stacks.
            int[] blockTypeCounts = new int[BlockTypeExtensions.Count];
            int[] lowestRows = new int[BlockTypeExtensions.Count];
            float[] rowsForBestBlankets = new float[BlockTypeExtensions.Count];

            BlockType shipType = BlockType.Wildcard;
            int wildCardCount = 0;

            int[] wildCardsForType = new int[BlockTypeExtensions.Count];

            // BlockStack columns run opposite to the board array: array index i gets Column
            // Length-1-i.
            int currentColumn = simulation.Board.Columns.Length - 1;
            // Build the list of columns we know about, column, depth, type, lowest row, how many wildcards.
            for (int i = 0; i < simulation.Board.Columns.Length; ++i)
            {
                var column = simulation.Board.Columns[i];

                bool firstIteration = true;
                var blockStack = new BlockStack(currentColumn--);

                if (column.Count == 0 || !blockStack.BlockType.IsSmashable())
                {
                    continue;
                }

                // Scans from the last index downward and stops at the first non-smashable block,
                // or at a typed block that differs from the stack's type; wildcards join any run.
                for (int j = column.Count - 1; j >= 0; --j)
                {
                    var block = column[j];
                    if (!block.BlockType.IsSmashable() ||
                        (blockStack.BlockType != block.BlockType &&
                         blockStack.BlockType != BlockType.Wildcard && block.BlockType != BlockType.Wildcard))
                    {
                        break;
                    }

                    // Only the first accepted block sets LowestRow and updates the overall row
                    // extremes.
                    if (firstIteration)
                    {
                        firstIteration = false;
                        blockStack.LowestRow = block.Row;
                        if (block.Row < overallLowestRow)
                        {
                            overallLowestRow = block.Row;
                        }

                        if (block.Row > countOfLowestRow)
                        {
                            countOfLowestRow = block.Row;
                        }

                    }

                    blockStack.Blocks.Add(block);

                    if (blockStack.BlockType == BlockType.Wildcard && block.BlockType == BlockType.Wildcard)
                    {
                        blockStack.WildCards++;
                        wildCardCount++;
                    }
                    else
                    {
                        blockStack.Depth++;
                        if (block.BlockType != BlockType.Wildcard)
                        {
                            blockStack.BlockType = block.BlockType;
                        }
                    }

                    // Counted under the stack's type at this moment, so leading wildcards land
                    // under Wildcard, which the type loop skips.
                    blockTypeCounts[(int)blockStack.BlockType]++;
                }

                // An all-wildcard stack adds to no type's tallies but is still kept for the
                // wildcard fallback.
                if (blockStack.BlockType != BlockType.Wildcard)
                {
                    rowsForBestBlankets[(int)blockStack.BlockType] += blockStack.LowestRow * blockStack.Depth;

                    if (lowestRows[(int)blockStack.BlockType] < blockStack.LowestRow)
                    {
                        lowestRows[(int)blockStack.BlockType] = blockStack.LowestRow;
                    }

                    // The type under the ship settles the final tie in ChooseTypeToUse.
                    if (simulation.Ship.Column == blockStack.Column)
                    {
                        shipType = blockStack.BlockType;
                    }

                    wildCardsForType[(int)blockStack.BlockType] += blockStack.WildCards;
                }

                blocksColumns.Add(blockStack);
            }


            for (int i = 0; i < blocksColumns.Count; ++i)
            {
                BlockStack blockStack = blocksColumns[i];
                blockStack.ApplyDepthWeight(countOfLowestRow, overallLowestRow);
            }

            //Find the column that has the highest preference
            BlockType chosenType = BlockType.Wildcard;
            float chosenWeight = -3;
            int chosenDepth = 0;
            int chosenLowestRow = 0;

            for (int i = 0; i < blockTypeCounts.Length; ++i)
            {
                if (i == (int)BlockType.Wildcard || blockTypeCounts[i] == 0)
                {
                    continue;
                }

                int blockTypeDepth = blockTypeCounts[i];
                int lowestRow = lowestRows[i];

                // canMatch needs three counted blocks of this type; the wildcard variant also
                // counts wildcards that lead stacks of other types or all-wildcard stacks.
                float weight = GetDesiredWeight(countOfLowestRow, lowestRow,
                    blockTypeDepth >= 3, blockTypeDepth + wildCardCount - wildCardsForType[i] >= 3);

                // After an unfinished plan, the previous type drops to -2. Among the other types,
                // depth 1 or above 3 gains 1, depth 2 gains 0.5, and exactly 3 loses 1.
                if (lastMatchUnfinished)
                {
                    if (i == (int)lastMatchBlockType)
                    {
                        weight = -2; // Never pick the same one again
                    }
                    else if (blockTypeDepth == 1 || blockTypeDepth > 3)
                    {
                        weight += 1;
                    }
                    else if (blockTypeDepth == 3)
                    {
                        weight -= 1;
                    }
                    else
                    {
                        weight += .5f;
                    }
                }

                // The first type with any blocks is always taken because chosenType starts as
                // Wildcard; a later type replaces it only when ChooseTypeToUse returns that later
                // type.
                if (chosenType == BlockType.Wildcard ||
                    chosenType != ChooseTypeToUse(shipType, chosenType, chosenWeight, chosenDepth, chosenLowestRow,
                        (BlockType)i, weight, blockTypeDepth, lowestRow))
                {
                    chosenType = (BlockType)i;
                    chosenDepth = blockTypeDepth;
                    chosenLowestRow = lowestRow;
                    chosenWeight = weight;
                }
            }

            // Figure out if we even want to use this row
            bool isLastMatchSkipped = chosenDepth < 3 && !lastMatchUnfinished &&
                !(wildCardCount - wildCardsForType[(int)chosenType] + chosenDepth < 3);


            //Build the simple list of usable blockStacks - this is it if we simply want to take the closest, but what we
            // do instead is for the current row - find closest thing that can do our best pathing, otherwise find the thing
            // closest to us.
            List<BlockStack> usuableBlockStacks = new List<BlockStack>();
            // Stacks of the chosen type are usable. Wildcard-only stacks and wildcard-led stacks
            // join too when all three hold: the chosen type is short of three, the last plan was
            // finished, and outside wildcards make up the rest.
            for (int i = 0; i < blocksColumns.Count; ++i)
            {
                BlockStack blockStack = blocksColumns[i];
                if (blockStack.BlockType == chosenType ||
                    (isLastMatchSkipped && (blockStack.BlockType == BlockType.Wildcard || blockStack.WildCards > 0)))
                {
                    usuableBlockStacks.Add(blockStack);
                }
            }

            shipColumn = simulation.Ship.Column;
            List<IBlock> chosenBlocks = new List<IBlock>();

            // lowest row wins -- otherwise closest!
            while (usuableBlockStacks.Count > 0 && chosenBlocks.Count < 3)
            {
                // Each pass gathers the stacks sharing the largest LowestRow and drains them
                // nearest-first before reaching the next row level.
                List<BlockStack> options = new List<BlockStack>();

                //get lowest row
                int currentLowestRow = int.MinValue;
                for (int i = 0; i < usuableBlockStacks.Count; i++)
                {
                    var optionBlock = usuableBlockStacks[i];
                    if (currentLowestRow < optionBlock.LowestRow)
                    {
                        currentLowestRow = optionBlock.LowestRow;
                        options.Clear();
                        options.Add(optionBlock);
                    }
                    else if (currentLowestRow == optionBlock.LowestRow)
                    {
                        options.Add(optionBlock);
                    }
                }

                // Sorting starts from the ship's real column; after each pick, shipColumn moves to
                // that stack, so the next sort finds the stack nearest the last pick.
                shipColumn = simulation.Ship.Column;
                // do some comparison here to select top thing, then find closest for final set
                while (options.Count > 0 && chosenBlocks.Count < 3)
                {
                    options.Sort(ShipBlockComparator);

                    var chosenBlockStack = options[0];
                    options.RemoveAt(0);
                    shipColumn = chosenBlockStack.Column;
                    var chosenBlock = chosenBlockStack.Blocks[0];
                    chosenBlocks.Add(chosenBlock);

                    bool empty = false;
                    // Works out whether the stack is spent. A leading wildcard or a wildcard on a
                    // wildcard-only stack spends WildCards; any other block spends Depth. A
                    // leading wildcard on a typed stack counts as empty when one block is left.
                    if (chosenBlock.BlockType == BlockType.Wildcard)
                    {
                        if (chosenBlockStack.BlockType == chosenType)
                        {
                            if (chosenBlockStack.WildCards > 0)
                            {
                                chosenBlockStack.WildCards--;
                                empty = 1 == chosenBlockStack.Blocks.Count;
                            }
                            else
                            {
                                chosenBlockStack.Depth--;
                                empty = 0 == chosenBlockStack.Depth;
                            }
                        }
                        else
                        {
                            chosenBlockStack.WildCards--;
                            empty = 0 == chosenBlockStack.WildCards;
                        }
                    }
                    else
                    {
                        chosenBlockStack.Depth--;
                        empty = 0 == chosenBlockStack.Depth;
                    }

                    // A surviving stack drops its front block and takes the next block's row,
                    // which may put it in a different row group on the next outer pass.
                    if (!empty)
                    {
                        chosenBlockStack.Blocks.RemoveAt(0);
                        chosenBlockStack.LowestRow = chosenBlockStack.Blocks[0].Row;
                    }
                    else
                    {
                        usuableBlockStacks.Remove(chosenBlockStack);
                    }
                }
            }

            // Reset so that the seek order below is measured from where the ship really is.
            shipColumn = simulation.Ship.Column;
            EnqueueThinkAction();

            // Did I pick a row that I can actually get all 3?
            bool goodMatch = chosenBlocks.Count == 3;

            // Ends as the type of the last typed block queued.
            lastMatchBlockType = BlockType.Wildcard;
            while (chosenBlocks.Count > 0)
            {
                // Sorted again after each queue because shipColumn moves to the block just queued,
                // which gives a nearest-next route.
                chosenBlocks.Sort(ShipBlockComparator);

                EnqueueSeekAndDestroy(chosenBlocks[0].Column, numberOfColumns, true, false, false,
                    settings.KnowsHowToSnap);
                shipColumn = chosenBlocks[0].Column;
                if (chosenBlocks[0].BlockType != BlockType.Wildcard)
                {
                    lastMatchBlockType = chosenBlocks[0].BlockType;
                }

                chosenBlocks.RemoveAt(0);
                // After an unfinished plan, only one typed block is queued and the plan counts as
                // bad.
                if (lastMatchUnfinished && lastMatchBlockType != BlockType.Wildcard)
                {
                    goodMatch = false;
                    break;
                }
            }

            // Becomes true only after a bad plan that did not itself follow an unfinished one, so
            // recovery mode lasts at most one plan.
            lastMatchUnfinished = !goodMatch && !lastMatchUnfinished;

            EnqueueWaitForThinkResult(goodMatch);
        }

        /// <summary>
        /// Breaks ties between two candidate types: higher weight first, then greater row, then
        /// larger count, then the type under the ship; if everything ties, type1 wins.
        /// </summary>
        private BlockType ChooseTypeToUse(BlockType blockAtShip, BlockType type1, float weight1, int count1, int row1,
            BlockType type2, float weight2, int count2, int row2)
        {
            if (weight1 > weight2)
            {
                return type1;
            }

            if (weight2 > weight1)
            {
                return type2;
            }

            if (row1 > row2)
            {
                return type1;
            }

            if (row2 > row1)
            {
                return type2;
            }

            if (count1 > count2)
            {
                return type1;
            }

            if (count2 > count1)
            {
                return type2;
            }

            if (blockAtShip == type1)
            {
                return type1;
            }

            if (blockAtShip == type2)
            {
                return type2;
            }

            return type1;
        }

        /// <summary>
        /// These overloads let List.Sort order stacks and blocks by the same column rule.
        /// </summary>
        private int ShipBlockComparator(BlockStack x, BlockStack y)
        {
            return ShipBlockComparator(x.Column, y.Column);
        }

        private int ShipBlockComparator(IBlock x, IBlock y)
        {
            return ShipBlockComparator(x.Column, y.Column);
        }

        /// <summary>
        /// Returns a signed difference of distances from shipColumn, treating the columns as a
        /// ring. A distance over wrapDistance becomes numberOfColumns minus it, and on a tie the
        /// wrapped column is offset by numberOfColumns. Example: 7 columns, ship at 1, x=6, y=3:
        /// x's 5 becomes 2, y is 2, and the tie gives 6 - (3 + 7) = -4, so 6 sorts first.
        /// </summary>
        private int ShipBlockComparator(int xColumn, int yColumn)
        {
            int xDistance = Math.Abs(xColumn - shipColumn);
            bool xFromRight = false;
            if (xDistance > wrapDistance)
            {
                xFromRight = true;
                xDistance = Math.Abs(numberOfColumns - xDistance) % numberOfColumns;
            }

            int yDistance = Math.Abs(yColumn - shipColumn);
            bool yFromRight = false;
            if (yDistance > wrapDistance)
            {
                yFromRight = true;
                yDistance = Math.Abs(numberOfColumns - yDistance) % numberOfColumns;
            }

            int retVal = xDistance - yDistance;
            if (retVal == 0)
            {
                retVal = xColumn + (yFromRight ? numberOfColumns : 0) - (yColumn + (xFromRight ? numberOfColumns : 0));
            }

            return retVal;
        }
    }
}
