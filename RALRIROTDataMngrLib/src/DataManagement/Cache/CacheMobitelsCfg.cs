/*
 * Keeps two dictionaries for teletrack configs: device short id to config, and mobitel id to
 * device short id, so a config can be found from either key. AddRow first removes any entry under
 * the new row's mobitel id and device id, then adds to both maps, so re-adding a row replaces the
 * old one instead of throwing on a duplicate key. RemoveRow goes through the mobitel map to learn
 * which device id to drop from the other map. The class takes no locks.
 */
using System;
using System.Collections.Generic;

namespace RALRIRO.TDataMngrLib.DataManagement.Cache
{
    internal class CacheMobitelsCfg
    {
        /// <summary>
        /// Holds the configs themselves; GetMobitelsCfg, TeletrackExist and TryGetMobitelID read
        /// this map.
        /// </summary>
        private Dictionary<string, MobitelCfg> mobitelsCfgDevIdKey;
        /// <summary>
        /// Holds only the device id for each mobitel id; RemoveRow and TryGetDevIdShort use it.
        /// </summary>
        private Dictionary<int, string> mobitelsCfgMobIdKey;

        internal CacheMobitelsCfg()
        {
            mobitelsCfgMobIdKey = new Dictionary<int, String>();
            mobitelsCfgDevIdKey = new Dictionary<string, MobitelCfg>();
        }

        /// <summary>
        /// Возвращает список всех состояний телетреков.
        /// </summary>
        internal List<MobitelCfg> GetMobitelsCfg()
        {
            // Builds a new list on each call, so callers may change the list without touching the
            // dictionaries.
            List<MobitelCfg> lst = new List<MobitelCfg>();
            
            foreach (var cfg in mobitelsCfgDevIdKey)
            {
                lst.Add(cfg.Value);
            }
            return lst;
        }
        internal void AddRow(MobitelCfg config)
        {
            if (mobitelsCfgMobIdKey.ContainsKey(config.MobitelID))
            {
                mobitelsCfgMobIdKey.Remove(config.MobitelID); 
            }
            if(mobitelsCfgDevIdKey.ContainsKey(config.DevIdShort))
            {
                mobitelsCfgDevIdKey.Remove(config.DevIdShort);
            }
            // A config whose DevIdShort is the empty string is not stored, though the removals
            // above have already run.
            if (config.DevIdShort != "")
            {
                mobitelsCfgMobIdKey.Add(config.MobitelID, config.DevIdShort);
                mobitelsCfgDevIdKey.Add(config.DevIdShort, config);
            }
        }
        internal void RemoveRow(int mobitelID)
        {
            if (mobitelsCfgMobIdKey.ContainsKey(mobitelID))
            {
                String devIdShort = mobitelsCfgMobIdKey[mobitelID];
                mobitelsCfgMobIdKey.Remove(mobitelID);
                mobitelsCfgDevIdKey.Remove(devIdShort);
            }
        }
        internal void Clear()
        {
            mobitelsCfgMobIdKey.Clear();
            mobitelsCfgDevIdKey.Clear();
        }

        internal bool TeletrackExist(String devIdShort)
        {
            return mobitelsCfgDevIdKey.ContainsKey(devIdShort);
        }
        internal bool TryGetDevIdShort(int mobitelID, out String devIdShort)
        {
            return mobitelsCfgMobIdKey.TryGetValue(mobitelID, out devIdShort);
        }

        internal bool TryGetMobitelID(string devIdShort, out Int32 mobitelID)
        {
            bool result = false;
            // The out value is -1 when the device id is not cached.
            mobitelID = -1;
            MobitelCfg cfg;
            if (mobitelsCfgDevIdKey.TryGetValue(devIdShort, out cfg))
            {
                mobitelID = cfg.MobitelID;
                result    = true;
            }
            return result;
        }
    }
}
