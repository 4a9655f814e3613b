/*
 * A static table of 18 levels, six maps of three sublevels each, built once in the static
 * constructor, with Index running 1 to 18 in list order. Lookups search the list by Index or Map
 * to give a scene name to load, the next level's scene, the icon for a map given a saved progress
 * index, or a level record. Where a match is missing, several methods let the null match throw on
 * .SceneName and catch the exception to return null instead.
 */
using System;
using System.Collections.Generic;

namespace BeltaFen.App
{
    /// <summary>
    /// NO TOUCHY
    /// </summary>
    public class LevelDB
    {
        /// <summary>
        /// Kept in ascending Index order; the FindLast lookups below rely on this to return the
        /// highest matching level.
        /// </summary>
        static List<LevelDBStruct> DB;

        static LevelDB()
        {
            DB = new List<LevelDBStruct>()
            {
                new LevelDBStruct { Index = 1, SceneName = "Level 1-0", Icon = "level1-0", ComplatedIcon = "level1-3", Map = 1, SubLevel = 1 },
                new LevelDBStruct { Index = 2, SceneName = "Level 1-1", Icon = "level1-1", ComplatedIcon = "level1-3", Map = 1, SubLevel = 2 },
                new LevelDBStruct { Index = 3, SceneName = "Level 1-2", Icon = "level1-2", ComplatedIcon = "level1-3", Map = 1, SubLevel = 3 },
                new LevelDBStruct { Index = 4, SceneName = "Level 2-0", Icon = "level2-0", ComplatedIcon = "level2-3", Map = 2, SubLevel = 1 },
                new LevelDBStruct { Index = 5, SceneName = "Level 2-1", Icon = "level2-1", ComplatedIcon = "level2-3", Map = 2, SubLevel = 2 },
                new LevelDBStruct { Index = 6, SceneName = "Level 2-2", Icon = "level2-2", ComplatedIcon = "level2-3", Map = 2, SubLevel = 3 },
                new LevelDBStruct { Index = 7, SceneName = "Level 3-0", Icon = "level3-0", ComplatedIcon = "level3-3", Map = 3, SubLevel = 1 },
                new LevelDBStruct { Index = 8, SceneName = "Level 3-1", Icon = "level3-1", ComplatedIcon = "level3-3", Map = 3, SubLevel = 2 },
                new LevelDBStruct { Index = 9, SceneName = "Level 3-2", Icon = "level3-2", ComplatedIcon = "level3-3", Map = 3, SubLevel = 3 },
                new LevelDBStruct { Index = 10, SceneName = "Level 4-0", Icon = "level4-0", ComplatedIcon = "level4-3", Map = 4, SubLevel = 1 },
                new LevelDBStruct { Index = 11, SceneName = "Level 4-1", Icon = "level4-1", ComplatedIcon = "level4-3", Map = 4, SubLevel = 2 },
                new LevelDBStruct { Index = 12, SceneName = "Level 4-2", Icon = "level4-2", ComplatedIcon = "level4-3", Map = 4, SubLevel = 3 },
                new LevelDBStruct { Index = 13, SceneName = "Level 5-0", Icon = "level5-0", ComplatedIcon = "level5-3", Map = 5, SubLevel = 1 },
                new LevelDBStruct { Index = 14, SceneName = "Level 5-1", Icon = "level5-1", ComplatedIcon = "level5-3", Map = 5, SubLevel = 2 },
                new LevelDBStruct { Index = 15, SceneName = "Level 5-2", Icon = "level5-2", ComplatedIcon = "level5-3", Map = 5, SubLevel = 3 },
                new LevelDBStruct { Index = 16, SceneName = "Level 6-0", Icon = "level6-0", ComplatedIcon = "level6-3", Map = 6, SubLevel = 1 },
                new LevelDBStruct { Index = 17, SceneName = "Level 6-1", Icon = "level6-1", ComplatedIcon = "level6-3", Map = 6, SubLevel = 2 },
                new LevelDBStruct { Index = 18, SceneName = "Level 6-2", Icon = "level6-2", ComplatedIcon = "level6-3", Map = 6, SubLevel = 3 }
            };
        }

        public static string GetSceneNameByIndex(int _index)
        {
            // Find returns null when no entry has this index, so reading SceneName then throws a
            // NullReferenceException; callers that want null must catch it.
            return DB.Find(t => (t.Index == _index)).SceneName;
        }

        public static string GetNextLevelByIndex(int _index)
        {
            try
            {
                // For the last level, 18, index 19 has no entry, the lookup throws, and the catch
                // turns that into null, which WinDialog takes as "no next level".
                return GetSceneNameByIndex(_index + 1);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the map's three entries in order. E.g. map 2 (indices 4, 5, 6) with progress 5:
        /// i=0 sets level2-0 and not completed, 5&gt;4 keeps level2-0; i=1 matches, giving
        /// level2-1; i=2 changes nothing. With progress 7 every entry is passed and the result is
        /// level2-3, completed. A map with no entries skips the loop and returns a null Icon.
        /// </summary>
        public static GetIconForMapResult GetIconForMap(int _map, int _index_from_dataslot)
        {
            var mapLevels = DB.FindAll(t => (t.Map == _map));
            var result = new GetIconForMapResult();

            for (int i = 0; i < mapLevels.Count; i++)
            {
                if (i == 0)
                {
                    result.Icon = mapLevels[i].Icon;
                    result.CompletedMap = false;
                }

                if (_index_from_dataslot == mapLevels[i].Index)
                {
                    result.Icon = mapLevels[i].Icon;
                }

                if (_index_from_dataslot > mapLevels[i].Index)
                {
                    result.Icon = mapLevels[i].Icon;
                    // Only the third entry (i == 2) can set this true, and each passed earlier
                    // entry sets it false again, so the last passed entry decides.
                    result.CompletedMap = i == 2;

                    if (result.CompletedMap)
                    {
                        result.Icon = mapLevels[i].ComplatedIcon;
                    }
                }
            }

            return result;
        }

        public static string GetSceneNameByMap(int _map, int _index_from_dataslot)
        {
            try
            {
                // The highest level on the map whose index the progress has reached; e.g. map 2
                // with progress 5 gives "Level 2-1", with progress 9 "Level 2-2". Progress below
                // the map's first index matches nothing and the catch returns null.
                return (DB.FindLast(t => (t.Map == _map && t.Index <= _index_from_dataslot))).SceneName;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static LevelDBStruct LevelIsOnMap(int _map, int _index)
        {
            try
            {
                // Reading SceneName throws when no entry has both this map and this index, so an
                // index on another map yields null through the catch.
                var sceneName = (DB.FindLast(t => (t.Map == _map && t.Index == _index))).SceneName;

                if (sceneName != null)
                {
                    return (DB.FindLast(t => (t.Map == _map && t.Index == _index)));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static LevelDBStruct GetLevel(int _index)
        {
            try
            {
                // The highest level with Index at or below _index: values above 18 give level 18,
                // and values below 1 make FindLast return null without throwing.
                return (DB.FindLast(t => (t.Index <= _index)));
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// NO TOUCHY
    /// </summary>
    public class LevelDBStruct
    {
        public int Index;
        public string SceneName;
        public string Icon;
        /// <summary>
        /// The same on all three entries of a map; shown once the map's third level is passed.
        /// </summary>
        public string ComplatedIcon;
        public int Map;
        /// <summary>
        /// Position 1 to 3 within the map.
        /// </summary>
        public int SubLevel;
    }

    /// <summary>
    /// NO TOUCHY
    /// </summary>
    public class GetIconForMapResult
    {
        public string Icon;
        /// <summary>
        /// True only when the progress index is past the map's third entry.
        /// </summary>
        public bool CompletedMap;
    }
}
