/*
 * Holds the player role, team slot and player type mappings, loaded lazily from JSON embedded in
 * PlayerDefs on first access unless PlayerDefs.data is assigned first. Each Mapper maps a key to a
 * list of values and builds the inverse map on demand. For example, role LB maps to slots LB1 and
 * LB2, so slot LB1 maps back to role LB.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace SportsData
{
    public static class PlayerDefsExtensions
    {
        /// <summary>
        /// Unknown and None both count as no ability.
        /// </summary>
        public static bool IsValid(this SpecialAbilityTypes t) { return t != SpecialAbilityTypes.Unknown && t != SpecialAbilityTypes.None; }
    }

    public class PlayerDefsData
    {
        public class MappingsObject
        {
            public class Mapper<K, V> : Dictionary<K, List<V>>
            {
                Dictionary<V, List<K>> _reverse = null;

                /// <summary>
                /// Built on first access and then cached, so entries added to the mapper afterwards
                /// do not appear in Reverse.
                /// </summary>
                public Dictionary<V, List<K>> Reverse => _reverse = _reverse ?? ReverseMapping(this);

                public Mapper() { }

                /// <summary>
                /// Each value collects every key that lists it, in the mapper's enumeration order;
                /// TeamSlotToPlayerType reverses to OFF with QB, RB, WR and KCK, and DEF with LB1,
                /// LB2 and DB.
                /// </summary>
                Dictionary<T, List<F>> ReverseMapping<F, T>(Dictionary<F, List<T>> from)
                {
                    Dictionary<T, List<F>> to = new Dictionary<T, List<F>>();
                    foreach (var fromeEntry in from)
                    {
                        foreach (T entry in fromeEntry.Value)
                        {
                            if (!to.ContainsKey(entry))
                                to[entry] = new List<F>();
                            to[entry].Add(fromeEntry.Key);
                        }
                    }
                    return to;
                }
            }
            
            public Mapper<PlayerRole, TeamSlotType> PlayerRoleToTeamSlot;
            public Mapper<TeamSlotType, PlayerType> TeamSlotToPlayerType;
            public Mapper<PlayerRole, PlayerType> PlayerRoleToPlayerType;
        };
        public MappingsObject Mappings;
    }

    public static class PlayerDefs
    {
        static PlayerDefsData _data = null;
        /// <summary>
        /// The setter body is empty, so assignments are discarded; assign data instead.
        /// </summary>
        public static PlayerDefsData.MappingsObject Mappings { get => data.Mappings; private set { } }
        public static PlayerDefsData data
        {
            get
            {
                // Deserializes the embedded JSON on the first read when nothing was assigned;
                // Json.NET accepts its single-quoted strings.
                _data = _data ?? JsonConvert.DeserializeObject<DBDoc<PlayerDefsData>>(playerDefsJson).Data;
                return _data;
            }
            set { _data = value; }
        }
        
        public static PlayerSortOrder SortOrder { get { return PlayerSortOrder.ASCENDING; } }
        static string playerDefsJson = @"{
                'Data':
                {
                    'Mappings':
                    {
                        'PlayerTypeToSkill': 
                        {
                            'DEF': [ 'Speed', 'Power', 'Vision', 'Awareness', 'Agility' ],
			            			'OFF': [ 'Speed', 'Power', 'Vision', 'Awareness', 'Agility' ]
                        },
                        'PlayerRoleToTeamSlot': 
                        {
                            'QB':  [ 'QB' ],
			            			'RB':  [ 'RB' ],
                            'WR':  [ 'WR' ],
			            			'KCK': [ 'KCK' ],
                            'LB':  [ 'LB1', 'LB2' ],
                            'DB':  [ 'DB' ]
                        },
                        'TeamSlotToPlayerType': 
                        {
			            			'QB':  [ 'OFF' ],
			            			'RB':  [ 'OFF' ],
			            			'WR':  [ 'OFF' ],
			            			'KCK': [ 'OFF' ],
                            'LB1': [ 'DEF' ],
                            'LB2': [ 'DEF' ],
			            			'DB':  [ 'DEF' ]
                        },
                        'PlayerRoleToPlayerType': 
                        {
                            'QB':  [ 'OFF' ],
                            'RB':  [ 'OFF' ],
                            'WR':  [ 'OFF' ],
                            'KCK': [ 'OFF' ],
                            'LB':  [ 'DEF' ],
                            'DB':  [ 'DEF' ]
                        }
                    }
                }
            }";
    }
}
