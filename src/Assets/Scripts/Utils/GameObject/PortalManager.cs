/*
 * Tracks the board's entry and exit portals in static dictionaries keyed by pair id, so a cube
 * entering one portal can be sent to the exit with the same id. InitPortalManager must run before
 * anything else, since every collection starts null. WarpCubeOut does not move the cube itself: it
 * queues a message in OutputMessageList for whoever reads that list. ClearMessageData swaps in a
 * new list rather than emptying the old one, so earlier references keep their messages. A column
 * index also maps a board column to the exit portal standing in it.
 */
using System;
using System.Collections.Generic;
using GameScene.Data.GameObject.Portal;
using GameScene.Data.Board;
using UnityEngine;

namespace GameScene.Utils.GameObject
{
    public static class PortalManager
    {
        public static Dictionary<int, GenericPortal> PortalInDictionary { get; private set; }
        public static Dictionary<int, GenericPortal> PortalOutDictionary { get; private set; }
        /// <summary>
        /// Maps the column x of an exit portal to its pair id; only the first exit added in a
        /// column is kept.
        /// </summary>
        public static Dictionary<int, int> PortalPairIdAtColumn { get; private set; }
        public static List<MessageData> OutputMessageList { get; private set; }

        public static void ClearMessageData()
        {
            OutputMessageList = new List<MessageData>();
        }

        public static void InitPortalManager()
        {
            PortalInDictionary = new Dictionary<int, GenericPortal>();
            PortalOutDictionary = new Dictionary<int, GenericPortal>();
            OutputMessageList = new List<MessageData>();
            PortalPairIdAtColumn = new Dictionary<int, int>();
        }

        public static void AddPortalIn(GenericPortal portalData)
        {
            // The first portal registered for a pair id wins, and later ones with the same id are
            // ignored.
            if (!PortalInDictionary.ContainsKey(portalData.PortalPairId))
            {
                PortalInDictionary.Add(portalData.PortalPairId, portalData);
            }
        }

        public static void AddPortalOut(GenericPortal portalData)
        {
            if (!PortalOutDictionary.ContainsKey(portalData.PortalPairId))
            {
                PortalOutDictionary.Add(portalData.PortalPairId, portalData);
                // Convert.ToInt32 rounds the float column to the nearest integer rather than
                // truncating it.
                int posX = Convert.ToInt32(portalData.PositionInBoard.x);
                if (!PortalPairIdAtColumn.ContainsKey(posX))
                {
                    PortalPairIdAtColumn.Add(posX, portalData.PortalPairId);
                }
            }
        }

        /// <summary>
        /// Returns null when no exit portal has that pair id, so callers must check HasValue.
        /// </summary>
        public static Vector2? GetPortalOutPosition(int portalPairId)
        {
            Vector2? retVal = null;
            if (PortalOutDictionary.ContainsKey(portalPairId))
            {
                retVal = PortalOutDictionary[portalPairId].PositionInBoard;
            }
            return retVal;
        }

        public static Vector2? GetPortalInPosition(int portalPairId)
        {
            Vector2? retVal = null;
            if (PortalInDictionary.ContainsKey(portalPairId))
            {
                retVal = PortalInDictionary[portalPairId].PositionInBoard;
            }
            return retVal;
        }

        public static bool WarpCubeOut(List<List<GenericBoardTileData>> tileList, int portalPairId, CubeType cubeType)
        {
            Vector2? portalOutPos = GetPortalOutPosition(portalPairId);
            if (portalOutPos.HasValue)
            {
                Vector2 pos = portalOutPos.Value;
                // The board is indexed row first, so y selects the row and x the column.
                GenericBoardTileData tileData = tileList[(int)pos.y][(int)pos.x];
                if (tileData is NormalBoardTile)
                {
                    var normalTile = (NormalBoardTile)tileData;
                    // The warp happens only when the exit tile is a normal tile and its layer 1
                    // cube slot is empty; otherwise false is returned and no message is queued.
                    if (normalTile.LayerCubeData[1] == null)
                    {
                        MessageData msg = new MessageData();
                        msg.From = (int)GAME_OBJECT_TYPE.PORTAL_OUT;
                        msg.To = (int)GAME_OBJECT_TYPE.CUBE;
                        msg.EventType = (int)CUBE_EVENT.CUBE_WARPED_IN;
                        // Data holds the exit position, the cube type and the pair id, in that
                        // order.
                        List<object> messageData = new List<object>();
                        messageData.Add(normalTile.PositionInBoard);
                        messageData.Add(cubeType);
                        messageData.Add(portalPairId);
                        msg.Data = messageData;
                        OutputMessageList.Add(msg);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans every exit portal instead of using PortalPairIdAtColumn, so it also finds a column
        /// whose exit was not the first one added there.
        /// </summary>
        public static bool IsThisColumnContainPortalOut(int posX)
        {
            bool contain = false;
            var keys = PortalOutDictionary.Keys;
            foreach (var key in keys)
            {
                if (PortalOutDictionary[key] != null)
                {
                    Vector2? portalPos = PortalManager.GetPortalOutPosition(key);
                    int x = Convert.ToInt32(portalPos.Value.x);
                    if (x == posX)
                    {
                        contain = true;
                        break;
                    }
                }
            }
            return contain;
        }

        public static int GetPortalIdAtColumn(int posX)
        {
            if (PortalPairIdAtColumn.ContainsKey(posX))
            {
                return PortalPairIdAtColumn[posX];
            }
            // -1 means that no exit portal is recorded for the column.
            return -1;
        }
    }
}
