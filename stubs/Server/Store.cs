// The in-memory state of the Valtelor backend stand-in: named collections of JSON objects (accounts, missions,
// tournaments, ads, scores, invites, tickets, analytics, ...), filled from what the game posts, from a seed file and
// from the admin endpoint (/_state). Every backend answer is computed from it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    public class Store
    {
        // the id field of each collection; collections not listed use "id"
        static readonly Dictionary<string, string> IdFields = new Dictionary<string, string> {
            { "accounts", "accountId" }, { "missions", "missionId" }, { "tournaments", "missionId" },
            { "ads", "missionId" }, { "brandConfigs", "missionId" }, { "scores", "scoreId" },
            { "globalConfigs", "globalConfigId" }, { "appConfigs", "configId" }, { "assets", "path" },
        };
        // missions, tournaments, ads and brand configs share one id space (invites and scores name a missionId)
        static readonly string[] MissionCollections = { "missions", "tournaments", "ads", "brandConfigs" };

        public readonly object Lock = new object();
        readonly Dictionary<string, List<JObject>> collections = new Dictionary<string, List<JObject>>();
        readonly Dictionary<string, long> lastIds = new Dictionary<string, long>();

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        public List<JObject> Get(string name)
        {
            List<JObject> list;
            if (!collections.TryGetValue(name, out list)) collections[name] = list = new List<JObject>();
            return list;
        }

        static string IdField(string name) { string f; return IdFields.TryGetValue(name, out f) ? f : "id"; }
        static string Counter(string name) { return MissionCollections.Contains(name) ? "missions" : name; }

        public long NextId(string name)
        {
            long id;
            lastIds.TryGetValue(Counter(name), out id);
            lastIds[Counter(name)] = ++id;
            return id;
        }

        public JObject Find(string name, string field, object value)
        {
            string v = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return Get(name).FirstOrDefault(o => o[field] != null && string.Equals((string)o[field], v, StringComparison.OrdinalIgnoreCase));
        }

        public JObject FindMission(long missionId)
        {
            foreach (string c in MissionCollections)
            {
                JObject m = Find(c, "missionId", missionId);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Adds an object to a collection (giving it an id when it has none), or merges it into the object
        /// with the same id. Returns the stored object.</summary>
        public JObject Put(string name, JObject item)
        {
            string idField = IdField(name);
            JToken id = item[idField];
            if (id != null && id.Type != JTokenType.Null)
            {
                JObject old = Find(name, idField, (string)id);
                if (old != null)
                {
                    old.Merge(item, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                    return old;
                }
                long n;
                if (long.TryParse((string)id, out n))
                {
                    long last;
                    lastIds.TryGetValue(Counter(name), out last);
                    if (n > last) lastIds[Counter(name)] = n;
                }
            }
            else if (idField != "path") item[idField] = NextId(name);
            if (MissionCollections.Contains(name)) NormalizeMission(item);
            Get(name).Add(item);
            return item;
        }

        /// <summary>Turns games/packs/levels into plain arrays (a seed may give them as {items:[...]}) and gives every
        /// game, pack and level an id.</summary>
        void NormalizeMission(JObject m)
        {
            foreach (JObject g in Children(m, "games"))
            {
                if (g["gameId"] == null) g["gameId"] = NextId("games");
                foreach (JObject p in Children(g, "packs"))
                {
                    if (p["packId"] == null) p["packId"] = NextId("packs");
                    foreach (JObject l in Children(p, "levels"))
                        if (l["gameLevelId"] == null) l["gameLevelId"] = NextId("levels");
                }
            }
        }

        public static JArray Children(JObject o, string field)
        {
            JToken t = o[field];
            if (t is JObject && t["items"] is JArray) o[field] = t = t["items"].DeepClone();
            if (!(t is JArray)) o[field] = t = new JArray();
            return (JArray)t;
        }

        /// <summary>Seeds the state from a JSON object of collections: { "accounts": [...], "ads": [...], ... }.</summary>
        public void Seed(string json)
        {
            lock (Lock)
            {
                foreach (var p in JObject.Parse(json).Properties())
                {
                    IEnumerable<JToken> items = p.Value is JArray ? (IEnumerable<JToken>)p.Value : new[] { p.Value };
                    foreach (JObject o in items.OfType<JObject>()) Put(p.Name, o);
                }
            }
        }

        public JObject Dump()
        {
            var o = new JObject();
            foreach (var kv in collections) o[kv.Key] = new JArray(kv.Value.Select(x => x.DeepClone()));
            return o;
        }
    }
}
