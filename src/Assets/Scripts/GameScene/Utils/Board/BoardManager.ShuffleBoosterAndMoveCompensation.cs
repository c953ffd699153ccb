/*
 * Implements two board-wide effects as coroutines. The first is a shuffle booster that
 * redistributes the free cubes. The second is move compensation, which turns random plain cubes
 * into bombs while GameConstraint stays above zero. The shuffle gathers the free cube types into
 * pools, permutes them in the tile data and asks FindBoardHint whether a move exists; if none
 * does, it rebuilds the layout from the pools, seeding a matchable set beside a hint group before
 * scattering the rest. The shuffle then animates outward from startFrom ring by ring, first
 * playing SHUFFLE_IN on the old cubes and then respawning every shuffled tile from reShuffleList.
 * ProcessMoveCompensation starts CreateBombMoveCompensation when it is not already running and
 * reports through isProcessMoveConsation whether it is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using UnityEngine;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /** BOARD RESHUFFLE
        */
        public IEnumerator ShuffleCubesBooster(Vector2 startFrom)
        {
            // When boardData is null the coroutine ends without yielding, so nothing is shuffled
            // or animated.
            if (this.boardData != null)
            {
                // Target type for each shuffled position; covered tiles are entered at once with
                // their own type, free tiles get their new type later.
                Dictionary<Vector2, CubeType> reShuffleList = new Dictionary<Vector2, CubeType>();
                // Types that can form a line of three from what the pools hold, counting bombs and
                // time bombs that reduce to that type.
                List<CubeType> listOfCubeCanPlace = new List<CubeType>();
                // Pool of free cube types; first used for the trial permutation, then refilled
                // with plain types only if the layout is rebuilt.
                List<CubeType> tempCubes = new List<CubeType>();
                // Count of each type among the free tiles, used to decide which types can make
                // three.
                Dictionary<CubeType, int> groupOfCubes = new Dictionary<CubeType, int>();
                // Non-timed bombs from the free tiles; they are placed before plain cubes, and
                // pairs of them can serve as a move.
                List<CubeType> bombList = new List<CubeType>();
                // Free positions, meaning tiles with a shuffled mid cube and nothing on the HIGH
                // layer; entries are removed as each one gets its type.
                List<Vector2> tempPos = new List<Vector2>();
                // Each entry packs an uncovered time bomb as (cube type cast to float, countdown)
                // so the countdown can be restored after respawning.
                List<Vector2> timeBombList = new List<Vector2>();
                // Time bombs taken into a seeded line are parked here and added back to
                // timeBombList before respawning, so their countdowns are still restored.
                List<Vector2> timeBombCountList = new List<Vector2>();
                // TileList is indexed row first, as TileList[y][x], so maxY is the row count and
                // TileList[0].Count the column count.
                int maxY = this.boardData.TileList.Count;
                int x;
                UnityEngine.Random.seed = DateTime.Now.Second;
                // Scans column by column, each from the last row up to row 0.
                for (x = 0; x < this.boardData.TileList[0].Count; x++)
                {
                    for (int y = maxY - 1; y >= 0; y--)
                    {
                        if (this.boardData.TileList[y][x] is NormalBoardTile)
                        {
                            NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[y][x]);
                            GenericCube midLayerCube = tile.LayerCubeData[(int)ETile_GL.MID];
                            // The code treats types below AppleTimeBomb as plain, AppleTimeBomb
                            // through MangoTimeBomb as time bombs and types above that up to
                            // MangoSurroundBomb as other bombs; higher types are left out of the
                            // shuffle.
                            if (midLayerCube != null && midLayerCube.Type <= CubeType.MangoSurroundBomb)
                            {
                                // Only uncovered time bombs are recorded, because covered tiles
                                // keep their cube object and are only retyped in the second pass.
                                if (midLayerCube.Type >= CubeType.AppleTimeBomb && midLayerCube.Type <= CubeType.MangoTimeBomb && tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                {
                                    timeBombList.Add(new Vector2((float)midLayerCube.Type, CubeManager.inst.GetTimeBombCountDown(midLayerCube)));
                                }
                                // A cube under a HIGH layer does not move: its type goes straight
                                // into reShuffleList, while free cubes join tempPos and the pool.
                                if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                {
                                    tempPos.Add(new Vector2(x, y));
                                    tempCubes.Add(midLayerCube.Type);
                                }
                                else
                                {
                                    reShuffleList.Add(new Vector2(x, y), midLayerCube.Type);
                                }
                            }
                        }
                    }
                }
                // System.Random drives the cube picks below, while UnityEngine.Random picks the
                // hint groups.
                System.Random rand = new System.Random();
                // Trial shuffle: tempPos and tempCubes were filled together, so drawing and
                // removing one entry per position is a permutation. Example: pool [A, B, C] drawn
                // at indices 1, 0, 0 gives B, A, C.
                foreach (Vector2 pos in tempPos)
                {
                    int randNumber = rand.Next(tempCubes.Count);
                    // Only the Type of the existing cube data changes here; scene objects are
                    // replaced later from reShuffleList.
                    this.boardData.TileList[(int)pos.y][(int)pos.x].LayerCubeData[(int)ETile_GL.MID].Type = tempCubes[randNumber];
                    tempCubes.RemoveAt(randNumber);
                }
                // hintList is read after FindBoardHint; an empty list is treated as a layout
                // without a move, so the free cubes are redistributed below.
                FindBoardHint();
                if (this.hintList.Count == 0)
                {
                    // tempCubes is empty after the trial, so this pass refills it with plain types
                    // only; bombs go to bombList, and time bombs stay only in timeBombList.
                    foreach (Vector2 pos in tempPos)
                    {
                        NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)pos.y][(int)pos.x]);
                        GenericCube midLayerCube = tile.LayerCubeData[(int)ETile_GL.MID];
                        if (groupOfCubes.ContainsKey(midLayerCube.Type))
                        {
                            groupOfCubes[midLayerCube.Type] += 1;
                        }
                        else
                        {
                            groupOfCubes.Add(midLayerCube.Type, 1);
                        }
                        if (midLayerCube.Type > CubeType.MangoTimeBomb && midLayerCube.Type <= CubeType.MangoSurroundBomb)
                        {
                            bombList.Add(midLayerCube.Type);
                        }
                        else if (midLayerCube.Type < CubeType.AppleTimeBomb || midLayerCube.Type > CubeType.MangoTimeBomb)
                        {
                            tempCubes.Add(midLayerCube.Type);
                        }
                        // Every free cube is set to Apple in the data before the group search
                        // below runs.
                        midLayerCube.Type = CubeType.Apple;
                    }
                    // A type is placeable when it has three free cubes, or reaches three once
                    // matching bombs and then time bombs are counted. Example: two Apples plus one
                    // bomb whose normal type is Apple gives 3, so Apple is listed.
                    foreach (KeyValuePair<CubeType, int> pair in groupOfCubes)
                    {
                        if (pair.Value >= 3)
                        {
                            listOfCubeCanPlace.Add(pair.Key);
                        }
                        else
                        {
                            int numCube = pair.Value;
                            foreach (CubeType type in bombList)
                            {
                                CubeType normalType = CubeManager.ChangeBombTypeToNormal(type);
                                if (normalType == pair.Key)
                                {
                                    numCube += 1;
                                    if (numCube >= 3)
                                    {
                                        listOfCubeCanPlace.Add(pair.Key);
                                        break;
                                    }
                                }
                            }
                            foreach (Vector2 timeBombData in timeBombList)
                            {
                                // The cast recovers the cube type packed into the vector's x.
                                CubeType normalType = CubeManager.ChangeBombTypeToNormal((CubeType)timeBombData.x);
                                if (normalType == pair.Key)
                                {
                                    numCube += 1;
                                    if (numCube >= 3)
                                    {
                                        listOfCubeCanPlace.Add(pair.Key);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // A seeded move is attempted when some type can make three or at least two
                    // bombs exist; otherwise the final else branch only scatters the pools.
                    if (listOfCubeCanPlace.Count > 0 || bombList.Count >= 2)
                    {
                        maxY = this.boardData.TileList.Count;
                        // Groups of three or more tiles from FindHintHelper are candidates for a
                        // seeded line, kept in tmpHintList. Two-tile groups go to twoHintList only
                        // when none of their tiles is covered.
                        List<List<NormalBoardTile>> tmpHintList = new List<List<NormalBoardTile>>();
                        List<List<NormalBoardTile>> twoHintList = new List<List<NormalBoardTile>>();
                        for (x = 0; x < this.boardData.TileList[0].Count; x++)
                        {
                            for (int y = maxY - 1; y >= 0; y--)
                            {
                                if (this.boardData.TileList[y][x] is NormalBoardTile)
                                {
                                    NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[y][x]);
                                    if (tile.LayerCubeData[(int)ETile_GL.MID] != null)
                                    {
                                        // FindHintHelper is called for every tile with a mid cube,
                                        // covered ones included; a null result means no group from
                                        // that tile.
                                        List<NormalBoardTile> hintResult = FindHintHelper(tile);
                                        if (hintResult != null)
                                        {
                                            if (hintResult.Count >= 3)
                                            {
                                                tmpHintList.Add(hintResult);
                                            }
                                            else if (hintResult.Count == 2)
                                            {
                                                bool canAdd = true;
                                                foreach (NormalBoardTile hintTile in hintResult)
                                                {
                                                    if (hintTile.LayerCubeData[(int)ETile_GL.HIGH] != null)
                                                    {
                                                        canAdd = false;
                                                    }
                                                }
                                                if (canAdd)
                                                {
                                                    twoHintList.Add(hintResult);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Seeding a line: a random group is chosen, and its tiles are tried in
                        // turn as the anchor of a three-cell set, starting at a random index.
                        if (tmpHintList.Count > 0)
                        {
                            // Range with int bounds excludes the upper bound, so the index is
                            // always inside the list.
                            int rnd = UnityEngine.Random.Range(0, tmpHintList.Count);
                            Vector2 lastReplace = new Vector2();
                            List<Vector2> replaceList = new List<Vector2>();
                            List<NormalBoardTile> hintResult = tmpHintList[rnd];
                            int rndStart = UnityEngine.Random.Range(0, hintResult.Count);
                            int tries = 0;
                            // Stops at the first anchor that yields three positions, or after each
                            // tile of the group has been tried once; replaceList is rebuilt for
                            // every anchor.
                            while (replaceList.Count < 3 && tries < hintResult.Count)
                            {
                                // Example: with 4 tiles and rndStart 3, the anchors are tried at
                                // indices 3, 0, 1, 2.
                                int rndPos = (rndStart + tries++) % hintResult.Count;
                                replaceList = new List<Vector2>();
                                // The anchor itself is added first; only its neighbours are
                                // checked against tempPos.
                                replaceList.Add(new Vector2((int)hintResult[rndPos].PositionInBoard.x, (int)hintResult[rndPos].PositionInBoard.y));
                                // Looks at the eight cells around the anchor, i before j, and
                                // takes free ones until the set holds three.
                                for (int i = -1; i <= 1; i++)
                                {
                                    if (replaceList.Count == 3) { break; }
                                    for (int j = -1; j <= 1; j++)
                                    {
                                        if (i != 0 || j != 0)
                                        {
                                            Vector2 checkPos = new Vector2((int)hintResult[rndPos].PositionInBoard.x + i, (int)hintResult[rndPos].PositionInBoard.y + j);
                                            if (tempPos.Contains(checkPos))
                                            {
                                                replaceList.Add(checkPos);
                                                lastReplace = checkPos;
                                                if (replaceList.Count == 3) { break; }
                                            }
                                        }
                                    }
                                }
                                // If the anchor gave only one free neighbour, the search continues
                                // around the last neighbour taken, skipping cells already in the
                                // set, so the three cells can form a chain.
                                if (replaceList.Count < 3)
                                {
                                    for (int i = -1; i <= 1; i++)
                                    {
                                        if (replaceList.Count == 3) { break; }
                                        for (int j = -1; j <= 1; j++)
                                        {
                                            if (i != 0 || j != 0)
                                            {
                                                Vector2 checkPos = new Vector2(lastReplace.x + i, lastReplace.y + j);
                                                if (tempPos.Contains(checkPos))
                                                {
                                                    if (!replaceList.Contains(checkPos))
                                                    {
                                                        replaceList.Add(checkPos);
                                                        if (replaceList.Count == 3) { break; }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // With fewer than three positions no line is seeded, and the remaining
                            // bombs, time bombs and plain cubes are scattered below.
                            if (replaceList.Count >= 3)
                            {
                                // For each uncovered position in the set, the chosen type is taken
                                // first from the plain pool, then from a bomb that reduces to it,
                                // then from a time bomb that does. The item and its position each
                                // leave their pool.
                                if (listOfCubeCanPlace.Count > 0)
                                {
                                    CubeType randCubeType = listOfCubeCanPlace[rand.Next(listOfCubeCanPlace.Count)];
                                    foreach (Vector2 pos in replaceList)
                                    {
                                        NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)pos.y][(int)pos.x]);
                                        if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                        {
                                            if (tempCubes.Contains(randCubeType))
                                            {
                                                reShuffleList[pos] = randCubeType;
                                                tempCubes.Remove(randCubeType);
                                                tempPos.Remove(pos);
                                            }
                                            else
                                            {
                                                bool doRemove = false;
                                                foreach (CubeType type in bombList)
                                                {
                                                    CubeType normalType = CubeManager.ChangeBombTypeToNormal(type);
                                                    if (normalType == randCubeType)
                                                    {
                                                        // The bomb itself, not its reduced type, is placed,
                                                        // so the set can hold different types that share one
                                                        // reduced type.
                                                        reShuffleList[pos] = type;
                                                        tempPos.Remove(pos);
                                                        doRemove = true;
                                                        break;
                                                    }
                                                }
                                                if (doRemove)
                                                {
                                                    // Removes the first bomb equal to the one placed,
                                                    // which matches the entry found in the loop above.
                                                    bombList.Remove(reShuffleList[pos]);
                                                }
                                                else
                                                {
                                                    Vector2 deleteData = new Vector2();
                                                    foreach (Vector2 timeBombData in timeBombList)
                                                    {
                                                        CubeType normalType = CubeManager.ChangeBombTypeToNormal((CubeType)timeBombData.x);
                                                        if (normalType == randCubeType)
                                                        {
                                                            reShuffleList[pos] = (CubeType)timeBombData.x;
                                                            tempPos.Remove(pos);
                                                            // Parked in timeBombCountList so its countdown
                                                            // rejoins timeBombList before respawning.
                                                            timeBombCountList.Add(timeBombData);
                                                            doRemove = true;
                                                            deleteData = timeBombData;
                                                            break;
                                                        }
                                                    }
                                                    if (doRemove)
                                                    {
                                                        timeBombList.Remove(deleteData);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // canDraw stays true only when all positions of the set ended
                                    // up with the same type.
                                    bool canDraw = true;
                                    CubeType replaceType = reShuffleList[replaceList[0]];
                                    foreach (Vector2 pos in replaceList)
                                    {
                                        if (replaceType != reShuffleList[pos])
                                        {
                                            canDraw = false;
                                        }
                                    }
                                    // With two or more bombs left, plain cubes in the set are
                                    // swapped for random bombs while more than one bomb remains.
                                    // The plain type goes back to tempCubes so it is still placed
                                    // elsewhere; positions already holding a bomb or time bomb
                                    // stay as they are.
                                    if (!canDraw && bombList.Count >= 2)
                                    {
                                        foreach (Vector2 pos in replaceList)
                                        {
                                            NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)pos.y][(int)pos.x]);
                                            if (reShuffleList[pos] < CubeType.AppleTimeBomb || reShuffleList[pos] > CubeType.MangoSurroundBomb)
                                            {
                                                if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null && bombList.Count > 1)
                                                {
                                                    tempCubes.Add(reShuffleList[pos]);
                                                    int randNum = rand.Next(bombList.Count);
                                                    reShuffleList[pos] = bombList[randNum];
                                                    bombList.RemoveAt(randNum);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (bombList.Count >= 2)
                                {
                                    // No placeable type but at least two bombs: bombList[0] goes
                                    // on the first two uncovered positions of the set. Remove then
                                    // drops the first bomb of that type, which is the one at index
                                    // 0, so the next pass takes the next bomb.
                                    int i = 0;
                                    foreach (Vector2 pos in replaceList)
                                    {
                                        NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)pos.y][(int)pos.x]);
                                        if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                        {
                                            reShuffleList[pos] = bombList[0];
                                            tempPos.Remove(pos);
                                            bombList.Remove(reShuffleList[pos]);
                                            i += 1;
                                        }
                                        if (i == 2)
                                        {
                                            break;
                                        }
                                        
                                    }
                                }
                            }
                            // Any bombs still in bombList go to random free positions, each
                            // position being removed as it is filled.
                            foreach (CubeType type in bombList)
                            {
                                int randPos = rand.Next(tempPos.Count);
                                Vector2 randomKey = tempPos[randPos];
                                reShuffleList[randomKey] = type;
                                tempPos.RemoveAt(randPos);
                            }
                        }
                        else if (twoHintList.Count > 0 && bombList.Count >= 2)
                        {
                            // With no group of three, the first two bombs go on the two tiles of a
                            // random uncovered pair and any further bombs are scattered. This runs
                            // only when there are no more bombs than free positions.
                            int rnd = UnityEngine.Random.Range(0, twoHintList.Count);
                            List<Vector2> replaceList = new List<Vector2>();
                            List<NormalBoardTile> hintResult = twoHintList[rnd];
                            if (bombList.Count <= tempPos.Count)
                            {
                                int i = 0;
                                foreach (CubeType type in bombList)
                                {
                                    if (i < 2)
                                    {
                                        // PositionInBoard serves as the reShuffleList key and is
                                        // removed from tempPos like any other filled position.
                                        reShuffleList[hintResult[i].PositionInBoard] = type;
                                        tempPos.Remove(hintResult[i].PositionInBoard);
                                        i += 1;
                                    }
                                    else
                                    {
                                        int randPos = rand.Next(tempPos.Count);
                                        Vector2 randomKey = tempPos[randPos];
                                        reShuffleList[randomKey] = type;
                                        tempPos.RemoveAt(randPos);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No usable group: bombs are scattered over random free positions.
                            foreach (CubeType type in bombList)
                            {
                                int randPos = rand.Next(tempPos.Count);
                                Vector2 randomKey = tempPos[randPos];
                                reShuffleList[randomKey] = type;
                                tempPos.RemoveAt(randPos);
                            }
                        }
                        // Time bombs are placed after the bombs and before the plain cubes, each
                        // on a random remaining position.
                        foreach (Vector2 timeBombData in timeBombList)
                        {
                            int randPos = rand.Next(tempPos.Count);
                            Vector2 randomKey = tempPos[randPos];
                            reShuffleList[randomKey] = (CubeType)timeBombData.x;
                            tempPos.RemoveAt(randPos);
                        }
                        // Remaining positions take the plain types in random order, each drawn and
                        // removed from tempCubes.
                        foreach (Vector2 pos in tempPos)
                        {
                            int randNumber = rand.Next(tempCubes.Count);
                            reShuffleList[pos] = tempCubes[randNumber];
                            tempCubes.RemoveAt(randNumber);
                        }
                    }
                    else
                    {
                        // No type can make three and fewer than two bombs exist, so the pools are
                        // placed at random without seeding a move.
                        foreach (CubeType type in bombList)
                        {
                            int randPos = rand.Next(tempPos.Count);
                            Vector2 randomKey = tempPos[randPos];
                            reShuffleList[randomKey] = type;
                            tempPos.RemoveAt(randPos);
                        }
                        foreach (Vector2 timeBombData in timeBombList)
                        {
                            int randPos = rand.Next(tempPos.Count);
                            Vector2 randomKey = tempPos[randPos];
                            reShuffleList[randomKey] = (CubeType)timeBombData.x;
                            tempPos.RemoveAt(randPos);
                        }
                        foreach (Vector2 pos in tempPos)
                        {
                            int randNumber = rand.Next(tempCubes.Count);
                            reShuffleList[pos] = tempCubes[randNumber];
                            tempCubes.RemoveAt(randNumber);
                        }
                    }
                }
                else
                {
                    // The trial layout already has a move, so the current cube data, including the
                    // permuted free types, is copied into reShuffleList for the respawn passes.
                    for (x = 0; x < this.boardData.TileList[0].Count; x++)
                    {
                        for (int y = maxY - 1; y >= 0; y--)
                        {
                            if (this.boardData.TileList[y][x] is NormalBoardTile)
                            {
                                NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[y][x]);
                                GenericCube midLayerCube = tile.LayerCubeData[(int)ETile_GL.MID];
                                if (midLayerCube != null && midLayerCube.Type <= CubeType.MangoSurroundBomb)
                                {
                                    reShuffleList[new Vector2(x, y)] = midLayerCube.Type;
                                }
                            }
                        }
                    }
                }
                // Restores the time bombs parked during seeding so the second pass can match their
                // countdowns.
                timeBombList.AddRange(timeBombCountList);
                float delayTime = 0;
                int tileCount = 0;
                // First pass walks rings of equal Manhattan distance from startFrom; Sqrt(Pow(d,
                // 2)) is |d|, and the range test keeps distance == i. Example: from (4,4), ring 0
                // is (4,4) and ring 1 is (3,4), (4,3), (4,5), (5,4). Rings up to 18 cover every
                // cell of the 9×9 area from any start inside it.
                for (int i = 0; i <= 18; i++)
                {
                    tileCount = 0;
                    for (int deltaX = -i; deltaX <= i; deltaX++)
                    {
                        for (int deltaY = -i; deltaY <= i; deltaY++)
                        {
                            float distance = Mathf.Sqrt(Mathf.Pow(deltaY, 2)) + Mathf.Sqrt(Mathf.Pow(deltaX, 2));
                            if (distance <= i && distance > (i - 1))
                            {
                                Vector2 checkPos = new Vector2((int)startFrom.x + deltaX, (int)startFrom.y + deltaY);
                                // Only positions inside the 9×9 area that are in reShuffleList are
                                // counted and animated.
                                if (checkPos.x >= 0 && checkPos.x < 9 && checkPos.y >= 0 && checkPos.y < 9)
                                {
                                    if (reShuffleList.ContainsKey(checkPos))
                                    {
                                        NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)checkPos.y][(int)checkPos.x]);
                                        tileCount += 1;
                                        // Covered cubes are counted for the ring wait but not
                                        // animated.
                                        if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                        {
                                            GenericCube midLayerCube = tile.LayerCubeData[(int)ETile_GL.MID];
                                            if (midLayerCube != null)
                                            {
                                                CubeManager.inst.SetAnimState(ANIM_STATE.SHUFFLE_IN, midLayerCube);
                                                // For scene objects whose name contains one of these
                                                // substrings, a child named Particle System is
                                                // disabled when present.
                                                if (midLayerCube.SceneObject.name.Contains("Bomb") 
                                                    || midLayerCube.SceneObject.name.Contains("H") 
                                                    || midLayerCube.SceneObject.name.Contains("V") 
                                                    || midLayerCube.SceneObject.name.Contains("3x3"))
                                                {
                                                    Transform particleSystem = midLayerCube.SceneObject.FindChild("Particle System");
                                                    if (particleSystem != null)
                                                    {
                                                        particleSystem.gameObject.SetActive(false);
                                                    }
                                                }
                                            }
                                        }
                                        delayTime += Time.deltaTime;
                                    }
                                }
                            }
                        }
                    }
                    // MAXRESET_CROSSCOUNT seconds pass only after rings that held a shuffled tile,
                    // so empty rings beyond the board cost no time.
                    if (tileCount > 0)
                    {
                        yield return new WaitForSeconds(MAXRESET_CROSSCOUNT);
                    }
                }
                // INSERT NEW CUBES
                for (int i = 0; i <= 18; i++)
                {
                    tileCount = 0;
                    for (int deltaX = -i; deltaX <= i; deltaX++)
                    {
                        for (int deltaY = -i; deltaY <= i; deltaY++)
                        {
                            float distance = Mathf.Sqrt(Mathf.Pow(deltaY, 2)) + Mathf.Sqrt(Mathf.Pow(deltaX, 2));
                            if (distance <= i && distance > (i - 1))
                            {
                                Vector2 checkPos = new Vector2((int)startFrom.x + deltaX, (int)startFrom.y + deltaY);
                                if (checkPos.x >= 0 && checkPos.x < 9 && checkPos.y >= 0 && checkPos.y < 9)
                                {
                                    if (reShuffleList.ContainsKey(checkPos))
                                    {
                                        tileCount += 1;
                                        NormalBoardTile tile = (NormalBoardTile)(this.boardData.TileList[(int)checkPos.y][(int)checkPos.x]);
                                        if (tile.LayerCubeData[(int)ETile_GL.HIGH] == null)
                                        {
                                            GenericCube midLayerCube = tile.LayerCubeData[(int)ETile_GL.MID];
                                            if (midLayerCube != null)
                                            {
                                                // The old cube is despawned and a new one spawned
                                                // with the target type; the new cube becomes the
                                                // tile's mid cube, so it is read back from the tile
                                                // for SHUFFLE_OUT.
                                                CubeManager.inst.DeSpawnCube(midLayerCube);
                                                CubeManager.inst.SpawnCubeInTile(reShuffleList[checkPos], tile);
                                                CubeManager.inst.SetAnimState(ANIM_STATE.SHUFFLE_OUT, tile.LayerCubeData[(int)ETile_GL.MID]);
                                                // A countdown is matched by type only: the first
                                                // remaining entry of this type is applied and
                                                // removed, so each entry is used once.
                                                for (int ti = 0; ti < timeBombList.Count; ti++)
                                                {
                                                    Vector2 timeBomb = timeBombList[ti];
                                                    if (timeBomb.x == (int)reShuffleList[checkPos])
                                                    {
                                                        CubeManager.inst.SetTimeBomb(tile.LayerCubeData[(int)ETile_GL.MID], (int)timeBomb.y);
                                                        timeBombList.RemoveAt(ti);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Covered tiles keep their cube object and only take
                                            // the type held in reShuffleList, which for them is
                                            // the type they already had.
                                            tile.LayerCubeData[(int)ETile_GL.MID].Type = reShuffleList[checkPos];
                                        }
                                        delayTime += Time.deltaTime;
                                    }
                                }
                            }
                        }
                    }
                    if (tileCount > 0)
                    {
                        yield return new WaitForSeconds(MAXRESET_CROSSCOUNT);
                    }
                }
                if (timeBombList.Count != 0)
                {
                    Debug.Log("error");
                }
                // Clears the pending hint update and the next-turn chocolate spawn flags before
                // the board is told to update.
                this.isUpdateHintLastMove = false;
                this.isSpawnChocolateNextTurn = false;
                // The GAME_UPDATE message is addressed from the board to itself through
                // SceneManager.
                MessageData msg = new MessageData()
                { To = EMessengerType.BOARD, From = EMessengerType.BOARD, EventType = EMessengerEvents.GAME_UPDATE };
                SceneManager.inst.PushMessageData(msg);
                yield return new WaitForSeconds(0.7f);
                // After the 0.7-second wait, each time bomb CubeManager tracks with a value of 3
                // or less is set to BOMBSHAKE.
                foreach (KeyValuePair<GenericCube, int> pair in CubeManager.inst.timeBombList)
                {
                    if (pair.Value <= 3)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.BOMBSHAKE, pair.Key);
                    }
                }
                yield break;
            }
        }

        /** BOARD MOVE COMPENSATION
        */
        public bool ProcessMoveCompensation()
        {
            // A negative moveCompensationDelayTime marks it as unset, so it is computed once.
            // Example: GameConstraint 10 gives 3.5, which is not above 5, so the delay is 0.35
            // seconds; past that threshold it becomes GameConstraint / 300.
            if (moveCompensationDelayTime < 0)
            {
                if (GameConstraint * 0.35f > 5)
                {
                    moveCompensationDelayTime = GameConstraint / 300;
                }
                else moveCompensationDelayTime = 0.35f;
            }
            // StartCoroutine runs the coroutine up to its first yield at once. If GameConstraint
            // is above zero and a plain cube is found, the flag is already true on return, and
            // callers see true until the conversions finish.
            if (!isProcessMoveConsation)
            {
                StartCoroutine(CreateBombMoveCompensation());
            }
            return isProcessMoveConsation;
        }

        /// <summary>
        /// Each pass converts one uncovered plain cube on a random tile into a bomb, adds
        /// MOVE_COMPENSATION_SCORE and lowers GameConstraint by one, until GameConstraint reaches
        /// zero.
        /// </summary>
        IEnumerator CreateBombMoveCompensation()
        {
            while (this.GameConstraint > 0)
            {
                isProcessMoveConsation = true;
                // Reseeds UnityEngine.Random from the current second before probing for a tile.
                UnityEngine.Random.seed = System.DateTime.Now.Second;
                int x = UnityEngine.Random.Range(0, 9);
                int y = UnityEngine.Random.Range(0, 9);
                int i = 0;
                // Probes random cells until one is a NormalBoardTile with a mid cube of type Mango
                // or lower and nothing on the HIGH layer. After more than 500 failed probes
                // GameConstraint is set to zero, which also ends the outer loop.
                while (!(this.boardData.TileList[y][x] is NormalBoardTile) 
                    || ((NormalBoardTile)(this.boardData.TileList[y][x])).LayerCubeData[(int)ETile_GL.MID] == null
                    || ((NormalBoardTile)(this.boardData.TileList[y][x])).LayerCubeData[(int)ETile_GL.HIGH] != null
                    || ((NormalBoardTile)(this.boardData.TileList[y][x])).LayerCubeData[(int)ETile_GL.MID].Type > CubeType.Mango)
                {
                    x = UnityEngine.Random.Range(0, 9);
                    y = UnityEngine.Random.Range(0, 9);
                    i += 1;
                    if (i > 500)
                    {
                        GameConstraint = 0;
                        break;
                    }
                }
                // The conversion is skipped when the probe limit was hit.
                if (i < 500)
                {
                    GenericBoardTileData tmpTile = this.boardData.TileList[y][x];
                    CubeType type = tmpTile.LayerCubeData[(int)ETile_GL.MID].Type;
                    CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_CUBE, tmpTile.LayerCubeData[(int)ETile_GL.MID]);
                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.CUBE_TRANSFROM);
                    // The transform animation plays for moveCompensationDelayTime before the cube
                    // is swapped, so each conversion takes at least that long.
                    yield return new WaitForSeconds(moveCompensationDelayTime);
                    CubeManager.inst.DeSpawnCube(tmpTile.LayerCubeData[(int)ETile_GL.MID]);
                    SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y, MOVE_COMPENSATION_SCORE.ToString());
                    SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOMPARTICLE, tmpTile.TileSceneObject.transform.position.x, tmpTile.TileSceneObject.transform.position.y);
                    SFXManager.inst.PlaySparkleFX(tmpTile.TileSceneObject.transform.position);
                    Score += MOVE_COMPENSATION_SCORE;
                    // Range with int bounds excludes the upper one, so bomb is 1 or 2 and the new
                    // type is the plain type plus 14 or plus 21. Example: a plain type with value
                    // 3 becomes 17 or 24.
                    int bomb = UnityEngine.Random.Range(1, 3);
                    CubeManager.inst.SpawnCubeInTile((CubeType)((int)type + 7 + 7 * bomb), tmpTile);
                    CubeManager.inst.SetAnimState(ANIM_STATE.TRANSFROMCUBE_BOMB, tmpTile.LayerCubeData[(int)ETile_GL.MID]);
                    // Each converted cube spends one unit of GameConstraint.
                    GameConstraint--;
                }
            }
            // Reached once GameConstraint is zero, after which ProcessMoveCompensation returns
            // false.
            isProcessMoveConsation = false;
            yield break;
        }
    }
}
