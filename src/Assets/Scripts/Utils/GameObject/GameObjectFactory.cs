/*
 * Builds board objects from a type name and a symbol string whose second dash-separated field
 * carries the object's number. Portal, teleport and mine-factory creation each split the symbol
 * the same way and pass the whole symbol on to the new object's constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.GameObject.Portal;
using GameScene.Data.GameObject.Teleport;
using GameScene.Data.GameObject.MineFactory;

namespace GameScene.Utils.GameObject
{
    public static class GameObjectFactory
    {
        public static string ErrorMessage { get; set; }
      
        // create a portal game object from the passed type name.
        public static GenericPortal CreatePortalObjectFromName(string typeName, string symbol)
        {            
            // Matching ignores case, and any name other than the two portal kinds returns null.
            switch (typeName.ToLowerInvariant())
            {
                case "portalin":
                    // For a symbol such as "X-4" the second field gives pair id 4; a symbol with
                    // no dash or a non-numeric second field throws here.
                    List<String> items = symbol.Split('-').ToList<String>();
                    int pairId = Convert.ToInt32(items[1]);
                    return new PortalIn(symbol, pairId);
                case "portalout":
                    List<String> items1 = symbol.Split('-').ToList<String>();
                    int pairId1 = Convert.ToInt32(items1[1]);                    
                    return new PortalOut(symbol, pairId1);
                default:
                    break;
            }
            return null;
        }

        public static GenericTeleport CreateTeleportObjectFromName(string typeName, string symbol)
        {
            // typeName is not read here; the first character of the second field is the group and
            // the rest is the id, so "X-b7" gives group 'b' and id 7. Replace drops every copy of
            // that character from the field, not only the first.
            List<String> items = symbol.Split('-').ToList<String>();
            char ch = items[1].ToCharArray()[0];
            int teleportId = Convert.ToInt32(items[1].Replace(ch.ToString(), String.Empty));
                        
            return new Teleport(symbol, ch, teleportId);
        }

        public static GenericMineFactory CreateMineFactoryObjectFromName(string typeName, string symbol)
        {
            List<String> items = symbol.Split('-').ToList<String>();
            int id = Convert.ToInt32(items[1]);
            return new MineFactory(symbol, id);
        }
    }
}
