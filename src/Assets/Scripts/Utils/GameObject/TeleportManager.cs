/*
 * Groups teleports by a one-character group id in a static dictionary and lets callers find a
 * teleport's board position by group and id. InitTeleportManager must be called first, since the
 * dictionary and the message list start null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.GameObject.Teleport;
using GameScene.Data.Board;
using UnityEngine;

namespace GameScene.Utils.GameObject
{
    public static class TeleportManager
    {
        public static Dictionary<Char, List<GenericTeleport>> TeleportDictionary { get; private set; }
        public static List<MessageData> OutputMessageList { get; private set; }      
        
        public static void ClearMessageData()
        {
            OutputMessageList = new List<MessageData>();
        }

        public static void InitTeleportManager()
        {
            TeleportDictionary = new Dictionary<Char, List<GenericTeleport>>();
            OutputMessageList = new List<MessageData>();
        }

        public static void AddTeleport(GenericTeleport teleportData)
        {
            if (!TeleportDictionary.ContainsKey(teleportData.TeleportGroupId)) {
                TeleportDictionary.Add(teleportData.TeleportGroupId, new List<GenericTeleport>());
            }
            TeleportDictionary[teleportData.TeleportGroupId].Add(teleportData);
            // Each add re-sorts the group by TeleportId, highest first, so adding ids 1, 3 and 2
            // leaves [3, 2, 1]. Duplicate ids are kept.
            TeleportDictionary[teleportData.TeleportGroupId] = TeleportDictionary[teleportData.TeleportGroupId].OrderByDescending(t => t.TeleportId).ToList();
        }

        public static Vector2? GetTeleportInPosition(Char groupId, int teleportId)
        {
            if (TeleportDictionary.ContainsKey(groupId)) {
                // Yields null both for an unknown group and for an id that is missing from a known
                // group.
                return TeleportDictionary[groupId].Find(t => t.TeleportId == teleportId)?.PositionInBoard;
            }

            return null;
        }

        public static bool TeleportAllCubeInTile(List<List<GenericBoardTileData>> tileList, int portalPairId, CubeType cubeType)
        {                       
            return false;             
        }
    }
}
