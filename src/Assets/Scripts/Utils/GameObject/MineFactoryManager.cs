/*
 * Keeps a static registry of the board's mine factories, looked up by tile position, plus an
 * output message list. InitMineFactoryManager must run before any add or lookup, since both lists
 * start null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameScene.Data.GameObject.MineFactory;
using GameScene.Data.Board;

namespace GameScene.Utils.GameObject
{
    public class MineFactoryManager : MonoBehaviour
    {
        public static List<GenericMineFactory> MineFactoryList { get; private set; }
        public static List<MessageData> OutputMessageList { get; private set; }

        public static void ClearMessageData()
        {
            OutputMessageList = new List<MessageData>();
        }

        public static void InitMineFactoryManager()
        {
            MineFactoryList = new List<GenericMineFactory>();
            OutputMessageList = new List<MessageData>();
        }

        public static void AddMineFactory(GenericMineFactory mineFactoryData)
        {
            // A factory the list already contains, by its own equality, is skipped, so registering
            // it twice keeps one entry.
            if (!MineFactoryList.Contains(mineFactoryData))
            {
                MineFactoryList.Add(mineFactoryData);
            }
        }

        public static GenericMineFactory GetMineFactoryWithPosition(Vector2 tilePos)
        {
            // Returns the first factory at that position, or null; Unity's Vector2 equality treats
            // nearly equal positions as equal.
            return MineFactoryList.Find(m => m.PositionInBoard == tilePos); ;
        }
    }
}
