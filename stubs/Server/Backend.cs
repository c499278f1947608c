// Stands in for the Valtelor REST backend (ApplicationSettings.HostMachine, paths /api/{version}/...): each POST form
// the game's requests send is answered with JSON in the shape of the game's response classes ({valid, message, ...},
// often {item: ...}), computed from the posted fields and the in-memory Store. Also serves the files the backend hands
// out (/assets/...), records ad click-throughs (/click/...) and invite links (/invite/...), and has an admin
// interface for tests and people: GET /_state, GET|POST|DELETE /_state/<collection>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    public class Backend
    {
        readonly Store store;
        HttpListener listener;
        readonly string secret;
        readonly int port;
        readonly Random random = new Random();
        Dictionary<string, string> F;   // the form of the request being answered (under store.Lock)

        public Backend(Store store, int port, string secret)
        {
            this.store = store;
            this.port = port;
            this.secret = secret;
        }

        public void Start()
        {
            // .NET's HttpListener throws ArgumentNullException from Start when a client connects as it opens the
            // port, leaving that socket open until collected: collect it and start a new listener
            for (int tries = 1; ; tries++)
            {
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Prefixes.Add("http://localhost:" + port + "/");
                try { listener.Start(); break; }
                catch (ArgumentNullException) when (tries < 20) { GC.Collect(); GC.WaitForPendingFinalizers(); }
            }
            new Thread(() => {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { break; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() { try { listener.Stop(); } catch { } }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            int status = 200;
            string type = "application/json";
            byte[] body;
            try
            {
                byte[] raw;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); raw = ms.ToArray(); }
                var form = ParseForm(req.ContentType, raw);
                foreach (string k in req.QueryString.AllKeys) if (k != null && !form.ContainsKey(k)) form[k] = req.QueryString[k];
                JToken reply;
                lock (store.Lock)
                {
                    F = form;
                    if (path.StartsWith("/_state")) reply = Admin(req.HttpMethod, path, raw, ref status);
                    else if (path.StartsWith("/assets/")) { reply = null; body = Asset(path, ref status, ref type); Send(ctx, status, type, body); return; }
                    else if (path.StartsWith("/click")) reply = Record("clicks", path);
                    else if (path.StartsWith("/invite/")) reply = InvitePage(path.Substring(8), ref status);
                    else if (path.StartsWith("/api/")) reply = Api(req, path, ref status);
                    else { status = 404; reply = Invalid("Unknown path " + path); }
                }
                body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[backend] " + path + ": " + e);
                status = 500;
                body = Encoding.UTF8.GetBytes(Invalid("Server error: " + e.Message).ToString(Formatting.None));
            }
            Send(ctx, status, type, body);
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch { }
        }

        // ---------------------------------------------------------------- forms
        static Dictionary<string, string> ParseForm(string contentType, byte[] raw)
        {
            var form = new Dictionary<string, string>();
            if (raw.Length == 0) return form;
            contentType = contentType ?? "";
            if (contentType.StartsWith("multipart/form-data"))
            {
                string boundary = contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
                string text = Encoding.GetEncoding("ISO-8859-1").GetString(raw);
                foreach (string part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
                {
                    int head = part.IndexOf("\r\n\r\n");
                    int name = part.IndexOf("name=\"");
                    if (head < 0 || name < 0 || name > head) continue;
                    string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
                    string value = part.Substring(head + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
                    form[key] = part.Substring(0, head).Contains("filename=") ? "<" + bytes.Length + " bytes>" : Encoding.UTF8.GetString(bytes);
                }
                return form;
            }
            foreach (string pair in Encoding.UTF8.GetString(raw).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        string S(string name) { string v; return F.TryGetValue(name, out v) ? v : ""; }
        long L(string name) { long v; return long.TryParse(S(name), out v) ? v : 0; }
        bool B(string name) { string v = S(name); return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); }
        // fields the client escapes itself before the form encodes them (LoginRequestEncoded, SignupFullNameRequestEncoded)
        string Twice(string name) { return WebUtility.UrlDecode(S(name)); }
        List<string> Csv(string name) { return S(name).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList(); }
        static long N(JToken o, string field) { JToken t = o == null ? null : o[field]; long v; return t != null && long.TryParse((string)t, out v) ? v : 0; }
        static string T(JToken o, string field) { JToken t = o == null ? null : o[field]; return t == null || t.Type == JTokenType.Null ? "" : t.Type == JTokenType.Object || t.Type == JTokenType.Array ? t.ToString(Formatting.None) : (string)t; }

        static JObject Ok(string message = "") { return new JObject { ["valid"] = true, ["message"] = message }; }
        static JObject Invalid(string message) { return new JObject { ["valid"] = false, ["message"] = message }; }
        static JObject Wrap(JToken item) { var r = Ok(); r["item"] = item; return r; }
        static JObject List(IEnumerable<JToken> items, JObject into = null)
        {
            var r = into ?? Ok();
            var a = Arr(items);
            r["items"] = a; r["count"] = a.Count; r["hasMoreResults"] = false;
            return r;
        }
        static JArray Arr(IEnumerable<JToken> items) { var a = new JArray(); foreach (JToken t in items) a.Add(t); return a; }
        static JObject Bare(IEnumerable<JToken> items) { var a = Arr(items); return new JObject { ["items"] = a, ["count"] = a.Count }; }

        JObject Record(string collection, string path)
        {
            var o = new JObject { ["path"] = path, ["received"] = Store.Now };
            foreach (var kv in F) o[kv.Key] = kv.Value;
            store.Put(collection, o);
            return Ok();
        }

        // ---------------------------------------------------------------- admin, files, links
        JToken Admin(string method, string path, byte[] raw, ref int status)
        {
            string name = path.Length > 8 ? path.Substring(8).Trim('/') : "";
            if (name == "") return store.Dump();
            if (method == "DELETE") { store.Get(name).Clear(); return Ok(); }
            if (method == "POST")
            {
                JToken t = JToken.Parse(Encoding.UTF8.GetString(raw));
                var added = new JArray();
                foreach (JObject o in (t is JArray ? t.Children().ToArray() : new[] { t }).OfType<JObject>()) added.Add(store.Put(name, o).DeepClone());
                return added;
            }
            return Arr(store.Get(name).Select(x => x.DeepClone()));
        }

        byte[] Asset(string path, ref int status, ref string type)
        {
            string name = path.Substring(8);
            JObject a = store.Get("assets").FirstOrDefault(x => T(x, "path").TrimStart('/') == path.TrimStart('/') || T(x, "path") == name);
            if (a == null) { status = 404; type = "text/plain"; return Encoding.UTF8.GetBytes("not found"); }
            a["hits"] = N(a, "hits") + 1;
            string ext = Path.GetExtension(name).ToLowerInvariant();
            type = T(a, "contentType") != "" ? T(a, "contentType") : ext == ".png" ? "image/png" : ext == ".jpg" ? "image/jpeg"
                : ext == ".wav" ? "audio/wav" : ext == ".ogg" ? "audio/ogg" : ext == ".mp3" ? "audio/mpeg" : "text/plain";
            if (a["base64"] != null) return Convert.FromBase64String(T(a, "base64"));
            if (a["file"] != null) return File.ReadAllBytes(T(a, "file"));
            return Encoding.UTF8.GetBytes(T(a, "text"));
        }

        JToken InvitePage(string token, ref int status)
        {
            JObject link = store.Find("inviteLinks", "token", token);
            if (link == null) { status = 404; return Invalid("Unknown invite"); }
            link["opened"] = N(link, "opened") + 1;
            var r = Ok(); r["gameLevelId"] = link["gameLevelId"]; r["accountId"] = link["accountId"];
            return r;
        }

        // ---------------------------------------------------------------- the API
        JToken Api(HttpListenerRequest req, string path, ref int status)
        {
            string rest = path.Substring(5);                                   // {version}/endpoint
            string ep = rest.IndexOf('/') < 0 ? "" : rest.Substring(rest.IndexOf('/') + 1).TrimEnd('/');
            if (secret != null && req.HttpMethod == "POST" && !SignatureOk(req, path)) return Invalid("Invalid request signature");
            JObject me = Caller();
            switch (ep)
            {
                // accounts
                case "consumer/signup": return Signup();
                case "consumer/login": return Login();
                case "consumer/login/facebook": return Invalid("The Facebook token could not be verified");
                case "consumer/getfbtoken": return Invalid("No Facebook account is linked to this account");
                case "consumer/logout":
                    if (me == null) return Invalid("Not logged in");
                    me["loggedIn"] = false; return Ok();
                case "consumer/profile/get":
                {
                    JObject a = store.Find("accounts", "accountId", L("profileAccountId"));
                    return a == null ? Invalid("Account not found") : Profile(a, a == me);
                }
                case "consumer/profile/edit":
                    if (me == null) return Invalid("Not logged in");
                    if (S("name") != "") me["name"] = S("name");
                    return Profile(me, true);
                case "notification/token/register":
                {
                    JObject t = store.Find("pushTokens", "deviceId", S("deviceId")) ?? store.Put("pushTokens", new JObject { ["deviceId"] = S("deviceId") });
                    t["accountId"] = L("accountId"); t["token"] = S("token"); t["isActive"] = B("isActive"); t["pushType"] = S("pushType");
                    return Ok();
                }
                // social
                case "consumer/search":
                {
                    string q = S("q").ToLowerInvariant();
                    var found = store.Get("accounts").Where(a => T(a, "accountType") != "AI" && (T(a, "name").ToLowerInvariant().Contains(q) || T(a, "email").ToLowerInvariant() == q));
                    return List(found.Skip((int)L("start")).Take(L("limit") > 0 ? (int)L("limit") : 20).Select(a => Connection(a, me)));
                }
                case "consumer/friend/request":
                case "consumer/friend/accept":
                case "consumer/friend/reject":
                case "consumer/friend/remove": return Friend(me, ep.Substring(16));
                case "consumer/connection/get":
                    if (me == null) return Invalid("Not logged in");
                    return List(Friends(N(me, "accountId")).Select(id => Connection(store.Find("accounts", "accountId", id), me)).Where(c => c != null));
                case "consumer/connection/group/get":
                    return List(store.Get("groups").Where(g => N(g, "accountId") == L("accountId")).Select(g => g.DeepClone()));
                case "consumer/connection/group/add": return Record("groups", path);
                case "consumer/connection/add": return Record("connections", path);
                case "block/account": return Record("blocks", path);
                case "flag": return Record("flags", path);
                case "flag/delete":
                    store.Get("flags").RemoveAll(f => T(f, "itemBeingFlaggedId") == S("itemBeingFlaggedId") && T(f, "itemBeingFlaggedType") == S("itemBeingFlaggedType") && N(f, "accountId") == L("accountId"));
                    return Ok();
                case "comment": return Record("comments", path);
                case "like": return Record("likes", path);
                case "media/image/publish": return Record("media", path);
                case "consumer/achievement/get":
                {
                    long who = L("connectionAccountId") > 0 ? L("connectionAccountId") : L("accountId");
                    return List(store.Get("achievements").Where(a => N(a, "accountId") == who).Select(a => a.DeepClone()));
                }
                case "consumer/album/get":
                {
                    JObject album = store.Find("albums", "albumId", L("albumId"));
                    if (album == null) return Invalid("Album not found");
                    var r = (JObject)album.DeepClone(); r["valid"] = true; r["message"] = ""; return r;
                }
                case "game/invite":
                {
                    string token = Guid.NewGuid().ToString("N").Substring(0, 12);
                    store.Put("inviteLinks", new JObject { ["token"] = token, ["gameLevelId"] = L("gameLevelId"), ["accountId"] = L("accountId"), ["created"] = Store.Now });
                    var r = Ok(); r["url"] = "http://127.0.0.1:" + port + "/invite/" + token; r["token"] = token; return r;
                }
                // analytics, app data, config
                case "analytics/usage": return Record("analytics", path);
                case "analytics/usage/batch":
                {
                    var batch = JObject.Parse(S("data") == "" ? "{}" : S("data"));
                    foreach (JObject item in Store.Children(batch, "items").OfType<JObject>())
                    {
                        var o = new JObject { ["path"] = path, ["received"] = Store.Now, ["accountId"] = S("accountId"), ["deviceId"] = S("deviceId"), ["appVersion"] = S("appVersion") };
                        o.Merge(item); store.Put("analytics", o);
                    }
                    return Ok();
                }
                case "app/post": Record("appPosts", path); return AppData(me);
                case "app/get": return AppData(me);
                case "game/level/search":
                    return List(store.Get("missions").SelectMany(m => Levels(m)).Select(l => LevelOut(l.Item3, false)));
                case "appconfig/getbyversion":
                {
                    JObject c = store.Get("appConfigs").LastOrDefault(x => T(x, "configVersion") == S("configVersion"));
                    if (c == null) return Invalid("No configuration for version " + S("configVersion"));
                    var item = (JObject)c.DeepClone(); item["configJson"] = T(c, "configJson"); return Wrap(item);
                }
                case "globalconfig/get":
                {
                    JObject g = store.Find("globalConfigs", "globalConfigId", L("globalConfigId"));
                    if (g == null || (g["active"] != null && !(bool)g["active"])) return Invalid("Global config " + L("globalConfigId") + " not found");
                    var item = (JObject)g.DeepClone(); item["setting"] = T(g, "setting"); return Wrap(item);
                }
                case "ads/find": return AdsFind(me);
                case "purchase/list":
                {
                    var types = Csv("purchaseType");
                    return List(store.Get("purchaseItems").Where(p => types.Count == 0 || types.Contains(T(p, "purchaseType"))).Select(p => p.DeepClone()));
                }
                case "ticket/save": return TicketSave(me);
                // missions, tournaments, scores, leaderboard
                case "mission/find":
                {
                    var ms = Filter(store.Get("missions"), S("suffix"));
                    if (B("randomize")) ms = ms.OrderBy(x => random.Next()).ToList();
                    return List(ms.Take(L("limit") > 0 ? (int)L("limit") : 5).Select(m => MissionOut(m, me, false)));
                }
                case "mission/get":
                case "tournament/get":
                {
                    JObject m = store.FindMission(L("missionId"));
                    return m == null ? Invalid("Mission " + L("missionId") + " not found") : Wrap(MissionOut(m, me, S("includeScores") != "" && S("includeScores") != "0"));
                }
                case "mission/invite/create": return InviteCreate(me);
                case "mission/invite/update": return InviteUpdate(me);
                case "mission/invite/get":
                {
                    JObject m = store.FindMission(L("missionId"));
                    if (m == null) return Invalid("Mission " + L("missionId") + " not found");
                    if (me == null || Invite(me, m) == null) return Invalid("You have no invite for this mission");
                    return Wrap(MissionOut(m, me, S("includeScores") != "" && S("includeScores") != "0"));
                }
                case "mission/invite/search":
                {
                    var statuses = Csv("status");
                    var ids = store.Get("invites").Where(i => N(i, "accountId") == L("accountId") && (statuses.Count == 0 || statuses.Contains(T(i, "status")))).Select(i => N(i, "missionId")).ToList();
                    return List(ids.Select(id => store.Find("missions", "missionId", id)).Where(m => m != null).Select(m => MissionOut(m, me, false)));
                }
                case "tournament/search": return TournamentSearch(me);
                case "tournament/round/search": return RoundSearch(me);
                case "tournament/substitute": return Substitute(me);
                case "tournament/score": return TournamentScore();
                case "score/create": return ScoreCreate(me);
                case "score/get":
                {
                    long level = L("gameLevelId") > 0 ? L("gameLevelId") : L("levelId");
                    JObject s = store.Get("scores").Where(x => N(x, "accountId") == L("accountId") && N(x, "missionId") == L("missionId")
                        && (L("gameId") == 0 || N(x, "gameId") == L("gameId")) && (L("packId") == 0 || N(x, "packId") == L("packId")) && (level == 0 || N(x, "gameLevelId") == level))
                        .OrderByDescending(x => N(x, "points")).FirstOrDefault();
                    return s == null ? Invalid("No score found") : Wrap(s.DeepClone());
                }
                case "leaderboard/get": return Leaderboard(me);
            }
            status = 404;
            return Invalid("Unknown endpoint " + path);
        }

        bool SignatureOk(HttpListenerRequest req, string path)
        {
            string key = req.Headers["Application-Key"], ts = req.Headers["Timestamp"], sig = req.Headers["Signature"];
            if (key == null || ts == null || sig == null) return false;
            string ct = (req.ContentType ?? "").Split(';')[0];
            var keys = F.Keys.Where(k => req.QueryString[k] == null).ToList();
            keys.Sort(string.CompareOrdinal);
            string text = "POST" + path + "?Application-Key=" + key + "&Content-Type=" + ct + "&Timestamp=" + ts + "&" + string.Join("&", keys.Select(k => k + "=" + F[k]));
            using (var h = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(text))) == sig;
        }

        // ---------------------------------------------------------------- accounts
        JObject Caller() { return L("accountId") > 0 ? store.Find("accounts", "accountId", L("accountId")) : null; }

        JObject Signup()
        {
            string name = Twice("name").Trim(), email = Twice("email").Trim(), password = Twice("password");
            if (name == "" || email == "" || password == "") return Invalid("Name, e-mail and password are required");
            if (!email.Contains("@")) return Invalid("Please enter a valid e-mail address");
            if (store.Find("accounts", "email", email) != null) return Invalid("An account with this e-mail already exists");
            var a = store.Put("accounts", new JObject { ["name"] = name, ["email"] = email, ["password"] = password, ["accountType"] = "USER",
                ["ticketsAvailable"] = 0, ["ticketsEarned"] = 0, ["ticketsPurchased"] = 0, ["ticketsUsed"] = 0, ["created"] = Store.Now, ["loggedIn"] = true, ["deviceId"] = S("deviceId") });
            return Profile(a, true);
        }

        JObject Login()
        {
            JObject a = store.Find("accounts", "email", Twice("email").Trim());
            if (a == null || T(a, "password") != Twice("password")) return Invalid("Wrong e-mail or password");
            a["loggedIn"] = true; a["deviceId"] = S("deviceId");
            return Profile(a, true);
        }

        JObject Profile(JObject a, bool owner)
        {
            long id = N(a, "accountId");
            var r = Ok();
            var info = new JObject { ["accountId"] = id, ["display"] = T(a, "name"), ["username"] = T(a, "name"), ["accountType"] = T(a, "accountType") == "" ? "USER" : T(a, "accountType"),
                ["gender"] = T(a, "gender"), ["locationDisplay"] = T(a, "locationDisplay") };
            if (owner) info["contact"] = new JObject { ["email"] = T(a, "email") };
            r["profileInfo"] = info;
            var items = store.Get("purchaseItems").Select(p => p.DeepClone());
            var ranks = Ranks("POINTS", "TOTAL");
            JObject mine = ranks.FirstOrDefault(x => N(x["owner"], "accountId") == id);
            r["appInfo"] = new JObject {
                ["ticketsAvailable"] = N(a, "ticketsAvailable"), ["ticketsEarned"] = N(a, "ticketsEarned"),
                ["ticketsPurchased"] = N(a, "ticketsPurchased"), ["ticketsUsed"] = N(a, "ticketsUsed"),
                ["points"] = store.Get("scores").Where(s => N(s, "accountId") == id).Sum(s => N(s, "points")),
                ["rank"] = mine == null ? "" : T(mine, "rank"), ["requiresTermsAcceptance"] = false, ["termsAcceptedDate"] = N(a, "created"),
                ["purchaseItemListResponse"] = List(items) };
            r["isProfileOwner"] = owner;
            r["canViewProfileInfo"] = r["canViewAppInfo"] = r["canViewFriendInfo"] = true;
            r["isFriend"] = Friends(L("accountId")).Contains(id);
            return r;
        }

        JObject Connection(JObject a, JObject me)
        {
            if (a == null) return null;
            long id = N(a, "accountId");
            return new JObject { ["connectionAccountId"] = id.ToString(), ["connectionAccountType"] = T(a, "accountType"), ["connectionId"] = id,
                ["display"] = T(a, "name"), ["isFriend"] = me != null && Friends(N(me, "accountId")).Contains(id) };
        }

        List<long> Friends(long id)
        {
            return store.Get("friends").Where(f => T(f, "status") == "ACCEPTED" && (N(f, "accountId") == id || N(f, "friendAccountId") == id))
                .Select(f => N(f, "accountId") == id ? N(f, "friendAccountId") : N(f, "accountId")).ToList();
        }

        JObject Friend(JObject me, string action)
        {
            if (me == null) return Invalid("Not logged in");
            long id = N(me, "accountId"), other = L("friendAccountId");
            if (store.Find("accounts", "accountId", other) == null) return Invalid("Account not found");
            var list = store.Get("friends");
            Func<JObject, bool> between = f => (N(f, "accountId") == id && N(f, "friendAccountId") == other) || (N(f, "accountId") == other && N(f, "friendAccountId") == id);
            JObject fr = list.FirstOrDefault(between);
            if (action == "request")
            {
                if (fr == null) store.Put("friends", new JObject { ["accountId"] = id, ["friendAccountId"] = other, ["status"] = "REQUESTED" });
            }
            else if (action == "accept")
            {
                if (fr == null || N(fr, "friendAccountId") != id) return Invalid("No friend request from this account");
                fr["status"] = "ACCEPTED";
            }
            else list.RemoveAll(f => between(f));
            return Ok();
        }

        // ---------------------------------------------------------------- tickets
        JObject TicketSave(JObject me)
        {
            if (me == null) return Invalid("Not logged in");
            string action = S("actionType"), code = S("purchaseCode");
            JObject item = store.Find("purchaseItems", "purchaseCode", code) ?? (L("objectId") > 0 ? store.Find("purchaseItems", "id", L("objectId")) : null);
            long count;
            if (action == "REDEEMED")
            {
                if (item == null) return Invalid("Unknown purchase code " + code);
                count = N(item, "tickets");
                if (N(me, "ticketsAvailable") < count) return Invalid("Not enough tickets");
                me["ticketsAvailable"] = N(me, "ticketsAvailable") - count;
                me["ticketsUsed"] = N(me, "ticketsUsed") + count;
            }
            else if (action == "PURCHASED")
            {
                // No store keys here: a receipt counts only when it was registered as paid (POST /_state/receipts) by
                // whoever made the store pay, for this code and provider, and not used before.
                string token = S("receiptToken"), data = S("receiptData");
                JObject receipt = (token == "" && data == "") ? null : store.Get("receipts").FirstOrDefault(r => !(r["used"] != null && (bool)r["used"])
                    && ((token != "" && T(r, "receiptToken") == token) || (data != "" && T(r, "receiptData") == data))
                    && (T(r, "purchaseCode") == "" || T(r, "purchaseCode") == code) && (T(r, "purchaseProvider") == "" || T(r, "purchaseProvider") == S("purchaseProvider")));
                if (receipt == null) return Invalid("The purchase receipt could not be verified");
                receipt["used"] = true; receipt["accountId"] = N(me, "accountId");
                count = S("ticketObjectType") == "APPLICATION" ? 0 : item != null ? N(item, "tickets") : N(receipt, "tickets");
                me["ticketsAvailable"] = N(me, "ticketsAvailable") + count;
                me["ticketsPurchased"] = N(me, "ticketsPurchased") + count;
                if (S("ticketObjectType") == "APPLICATION") me["purchasedApplication"] = code;
            }
            else return Invalid("Unknown ticket action " + action);
            store.Put("tickets", new JObject { ["accountId"] = N(me, "accountId"), ["actionType"] = action, ["count"] = count, ["purchaseCode"] = code,
                ["objectId"] = L("objectId"), ["type"] = S("ticketObjectType"), ["receiptToken"] = S("receiptToken"), ["created"] = Store.Now });
            JObject profile = Profile(me, true);
            // the client reads the reply as a ProfileResponse, or (returnProfileResponse=false) as an AppResponse holding it in "profile"
            if (!B("returnProfileResponse") && S("returnProfileResponse") != "") profile["profile"] = Profile(me, true);
            return profile;
        }

        // ---------------------------------------------------------------- missions, ads, app data
        static IEnumerable<Tuple<JObject, JObject, JObject>> Levels(JObject m)
        {
            foreach (JObject g in Store.Children(m, "games").OfType<JObject>())
                foreach (JObject p in Store.Children(g, "packs").OfType<JObject>())
                    foreach (JObject l in Store.Children(p, "levels").OfType<JObject>())
                        yield return Tuple.Create(g, p, l);
        }

        static List<string> Suffixes(JObject m)
        {
            var s = Levels(m).Select(x => T(x.Item3, "gameDataSuffix")).ToList();
            s.Add(T(m, "suffix"));
            return s.Where(x => x != "").ToList();
        }

        static List<JObject> Filter(IEnumerable<JObject> list, string suffix)
        {
            return list.Where(m => !(m["active"] != null && !(bool)m["active"]) && (suffix == "" || Suffixes(m).Count == 0
                || Suffixes(m).Any(x => x.Equals(suffix, StringComparison.OrdinalIgnoreCase)))).ToList();
        }

        JObject Invite(JObject me, JObject m)
        {
            return store.Get("invites").FirstOrDefault(i => N(i, "missionId") == N(m, "missionId") && N(i, "accountId") == N(me, "accountId"));
        }

        static readonly string[] Joined = { "ACCEPTED", "BUY_BACK", "ACTIVE", "UPDATED", "COMPLETED" };
        int Accepted(JObject m) { return store.Get("invites").Count(i => N(i, "missionId") == N(m, "missionId") && Joined.Contains(T(i, "status"))); }

        List<JObject> LevelScores(JObject m, JObject l)
        {
            return store.Get("scores").Where(s => N(s, "missionId") == N(m, "missionId") && N(s, "gameLevelId") == N(l, "gameLevelId"))
                .OrderByDescending(s => N(s, "points")).ThenBy(s => N(s, "timeTaken")).ToList();
        }

        JObject LevelOut(JObject l, bool withScores, JObject m = null)
        {
            var o = new JObject { ["gameLevelId"] = l["gameLevelId"] };   // first: the client's gameData setter reads gameLevelId
            foreach (var p in l.Properties()) if (p.Name != "players" && p.Name != "gameLevelId") o[p.Name] = p.Name == "gameData" ? (JToken)T(l, "gameData") : p.Value.DeepClone();
            if (o["owner"] == null) o["owner"] = m != null && m["owner"] is JObject ? m["owner"].DeepClone() : new JObject { ["accountId"] = 0, ["display"] = "" };   // every level has an owner (the game reads it)
            if (l["players"] is JArray)
                o["userPermissionsList"] = Bare(l["players"].Select(id => store.Find("accounts", "accountId", (long)id))
                    .Where(a => a != null).Select(a => new JObject { ["connection"] = Connection(a, null) }));
            if (withScores && m != null) o["scores"] = Bare(LevelScores(m, l).Select(s => s.DeepClone()));
            return o;
        }

        JObject MissionOut(JObject m, JObject me, bool withScores)
        {
            var o = new JObject();
            foreach (var p in m.Properties()) if (p.Name != "games") o[p.Name] = p.Value.DeepClone();
            if (o["creatives"] == null) o["creatives"] = new JArray();   // the client reads creatives of every mission found (brand config)
            if (o["creatives"] is JArray)
                foreach (JObject c in o["creatives"].OfType<JObject>()) if (c["action"] is JObject || c["action"] is JArray) c["action"] = T(c, "action");
            o["acceptedCount"] = Accepted(m);
            o["inviteCount"] = store.Get("invites").Count(i => N(i, "missionId") == N(m, "missionId"));
            JObject inv = me == null ? null : Invite(me, m);
            if (inv != null)
            {
                o["inviteStatus"] = T(inv, "status");
                o["missionInviteId"] = inv["id"];
                o["missionInvite"] = new JObject { ["id"] = inv["id"], ["status"] = inv["status"], ["title"] = m["title"], ["updated"] = N(inv, "updated"),
                    ["owner"] = new JObject { ["accountId"] = N(me, "accountId"), ["display"] = T(me, "name"), ["profileImage"] = me["profileImage"] } };
            }
            var games = new JArray();
            var asked = Csv("gameLevelIds");   // a level fetch gets only the levels it asks for
            foreach (JObject g in Store.Children(m, "games").OfType<JObject>())
            {
                var go = new JObject();
                foreach (var p in g.Properties()) if (p.Name != "packs") go[p.Name] = p.Value.DeepClone();
                if (go["sequenceType"] == null) go["sequenceType"] = "NONE";   // every game has one (the client parses it)
                var packs = new JArray();
                foreach (JObject pk in Store.Children(g, "packs").OfType<JObject>())
                {
                    var po = new JObject();
                    foreach (var p in pk.Properties()) if (p.Name != "levels") po[p.Name] = p.Value.DeepClone();
                    var levels = Store.Children(pk, "levels").OfType<JObject>().Where(l => asked.Count == 0 || asked.Contains(T(l, "gameLevelId"))).ToList();
                    po["levels"] = Bare(levels.Select(l => LevelOut(l, withScores, m)));
                    if (withScores)   // a round's scores: the winner of each match played
                        po["scores"] = Bare(levels.Select(l => LevelScores(m, l)).Where(s => s.Select(x => N(x, "accountId")).Distinct().Count() >= 2).Select(s => s[0].DeepClone()));
                    packs.Add(po);
                }
                go["packs"] = Bare(packs);
                games.Add(go);
            }
            o["games"] = Bare(games);
            return o;
        }

        JObject AdsFind(JObject me)
        {
            string type = S("type") == "" ? "AD" : S("type");
            string coll = type == "CONFIG" ? "brandConfigs" : type == "MISSION" ? "missions" : type == "TOURNAMENT" ? "tournaments" : "ads";
            var list = Filter(store.Get(coll), S("suffix"));
            if (B("randomize")) list = list.OrderBy(x => random.Next()).ToList();
            int limit = L("limit") > 0 ? (int)L("limit") : 10;
            foreach (JObject ad in list.Skip((int)L("start")).Take(limit)) ad["served"] = N(ad, "served") + 1;
            return Wrap(Arr(list.Skip((int)L("start")).Take(limit).Select(m => MissionOut(m, me, false))));
        }

        JObject AppData(JObject me)
        {
            var ids = Csv("missionIds").Concat(Csv("challengeIds")).ToList();
            var levels = Csv("gameLevelIds");
            var ms = store.Get("missions").Where(m => (ids.Count == 0 || ids.Contains(T(m, "missionId")))
                && (levels.Count == 0 || Levels(m).Any(x => levels.Contains(T(x.Item3, "gameLevelId"))))).ToList();
            string q = S("q").ToLowerInvariant();
            if (q != "") ms = ms.Where(m => T(m, "title").ToLowerInvariant().Contains(q)).ToList();
            int limit = L("_l") > 0 ? (int)L("_l") : 25;
            var r = Ok();
            r["missions"] = List(ms.Skip((int)L("_i")).Take(limit).Select(m => MissionOut(m, me, S("scores") == "1")));
            r["messages"] = Messages(me);
            if (me != null) r["profile"] = Profile(me, true);
            return r;
        }

        JObject Messages(JObject me)
        {
            long id = me == null ? 0 : N(me, "accountId");
            return List(store.Get("messages").Where(x => N(x, "accountId") == 0 || N(x, "accountId") == id).Select(x => x.DeepClone()));
        }

        // ---------------------------------------------------------------- invites
        JObject InviteCreate(JObject me)
        {
            if (me == null) return Invalid("Not logged in");
            JObject m = store.FindMission(L("missionId"));
            if (m == null) return Invalid("Mission " + L("missionId") + " not found");
            if (Invite(me, m) == null)
                store.Put("invites", new JObject { ["missionId"] = N(m, "missionId"), ["accountId"] = N(me, "accountId"), ["status"] = "INVITED", ["paid"] = false, ["updated"] = Store.Now });
            return Wrap(MissionOut(m, me, false));
        }

        JObject InviteUpdate(JObject me)
        {
            if (me == null) return Invalid("Not logged in");
            JObject m = store.FindMission(L("missionId"));
            if (m == null) return Invalid("Mission " + L("missionId") + " not found");
            string status = S("status").ToUpperInvariant();
            string[] known = { "AVAILABLE", "INVITED", "PENDING", "ACCEPTED", "ACTIVE", "UPDATED", "COMPLETED", "QUIT", "FAILED", "BUY_BACK" };
            if (!known.Contains(status)) return Invalid("Unknown status " + S("status"));
            JObject inv = Invite(me, m) ?? new JObject { ["missionId"] = N(m, "missionId"), ["accountId"] = N(me, "accountId"), ["status"] = "INVITED", ["paid"] = false };
            bool paid = inv["paid"] != null && (bool)inv["paid"];
            if ((status == "ACCEPTED" || status == "BUY_BACK") && !paid)   // the game pays on joining and on buying back in
            {
                if (N(m, "availableLimit") > 0 && Accepted(m) >= N(m, "availableLimit")) return Invalid("This mission is full");
                long cost = N(m, "costToPlay");
                if (N(me, "ticketsAvailable") < cost) return Invalid("Not enough tickets");
                if (cost > 0)
                {
                    me["ticketsAvailable"] = N(me, "ticketsAvailable") - cost;
                    me["ticketsUsed"] = N(me, "ticketsUsed") + cost;
                    store.Put("tickets", new JObject { ["accountId"] = N(me, "accountId"), ["actionType"] = "USED", ["count"] = cost, ["objectId"] = N(m, "missionId"), ["type"] = "MISSION", ["created"] = Store.Now });
                }
                inv["paid"] = true;
            }
            else if ((status == "ACTIVE" || status == "UPDATED" || status == "COMPLETED") && !paid && N(m, "costToPlay") > 0)
                return Invalid("Join the mission first");
            if (status == "QUIT" || status == "FAILED") inv["paid"] = false;   // joining again pays again
            if (inv["id"] == null) store.Put("invites", inv);
            inv["status"] = status;
            inv["updated"] = Store.Now;
            if (L("gameId") > 0) inv["gameId"] = L("gameId");
            if (L("packId") > 0) inv["packId"] = L("packId");
            if (L("gameLevelId") > 0) inv["gameLevelId"] = L("gameLevelId");
            JObject r = Wrap(MissionOut(m, me, false));
            if (B("returnAppResponse"))   // MissionStatusRequest reads the AppResponse fields
            {
                r["missions"] = List(store.Get("missions").Select(x => MissionOut(x, me, false)));
                r["profile"] = Profile(me, true);
            }
            return r;
        }

        // ---------------------------------------------------------------- tournaments
        JObject TournamentSearch(JObject me)
        {
            long now = Store.Now;
            string f = S("filter") == "" ? "UPCOMING" : S("filter").ToUpperInvariant();
            var list = store.Get("tournaments").Where(t => !(t["active"] != null && !(bool)t["active"])).Where(t =>
                f == "UPCOMING" ? N(t, "startDate") > now :
                f == "ACTIVE" || f == "CURRENT" ? N(t, "endDate") == 0 || N(t, "endDate") >= now :
                f == "PAST" || f == "COMPLETED" ? N(t, "endDate") != 0 && N(t, "endDate") < now : true).OrderBy(t => N(t, "startDate"));
            return List(list.Select(t => {
                var o = MissionOut(t, me, false);
                o.Remove("games");
                return o;
            }));
        }

        JObject RoundSearch(JObject me)
        {
            if (me == null) return Invalid("Not logged in");
            long id = N(me, "accountId");
            var rounds = new List<JToken>();
            foreach (JObject t in store.Get("tournaments"))
            {
                JObject inv = Invite(me, t);
                if (inv == null || !Joined.Contains(T(inv, "status"))) continue;   // not for a tournament quit or forfeited
                var levels = Levels(t).ToList();
                if (!levels.Any(x => Players(x.Item3).Contains(id)))
                {
                    var free = levels.FirstOrDefault(x => x.Item2 == levels[0].Item2 && Players(x.Item3).Count < 2);
                    if (free != null) ((JArray)free.Item3["players"]).Add(id);
                }
                foreach (var x in levels.Where(x => Players(x.Item3).Contains(id) && !LevelScores(t, x.Item3).Any(s => N(s, "accountId") == id)))
                    rounds.Add(new JObject { ["missionId"] = t["missionId"], ["missionTitle"] = t["title"], ["gameId"] = x.Item1["gameId"], ["packId"] = x.Item2["packId"],
                        ["packTitle"] = x.Item2["name"], ["level"] = LevelOut(x.Item3, true, t), ["acceptedCount"] = Accepted(t), ["minimumToPlay"] = N(t, "minimumToPlay") });
            }
            return List(rounds);
        }

        static List<long> Players(JObject level)
        {
            if (!(level["players"] is JArray)) level["players"] = new JArray();
            return level["players"].Select(x => (long)x).ToList();
        }

        JObject Substitute(JObject me)
        {
            JObject t = store.FindMission(L("missionId"));
            var x = t == null ? null : Levels(t).FirstOrDefault(l => N(l.Item3, "gameLevelId") == L("gameLevelId"));
            if (x == null) return Invalid("Match not found");
            Players(x.Item3);
            var players = (JArray)x.Item3["players"];
            foreach (var p in players.Where(p => (long)p != L("accountId")).ToList())
            {
                JObject a = store.Find("accounts", "accountId", (long)p);
                if (a != null && T(a, "accountType") == "AI") return Wrap(Short(a));
                players.Remove(p);   // a no-show is replaced
            }
            JObject ai = store.Put("accounts", new JObject { ["accountType"] = "AI", ["ticketsAvailable"] = 0 });
            ai["name"] = "AI Player " + ai["accountId"];
            players.Add(N(ai, "accountId"));
            return Wrap(Short(ai));
        }

        static JObject Short(JObject a)
        {
            return new JObject { ["accountId"] = a["accountId"], ["accountType"] = a["accountType"] ?? "USER", ["display"] = T(a, "name"), ["username"] = T(a, "name"), ["profileImage"] = a["profileImage"] };
        }

        JObject TournamentScore()
        {
            JObject t = store.FindMission(L("tournamentId"));
            if (t == null) return Invalid("Tournament " + L("tournamentId") + " not found");
            JArray scores;
            try { scores = JArray.Parse(S("scores")); } catch { return Invalid("scores must be a JSON array"); }
            var match = Levels(t).FirstOrDefault(x => N(x.Item3, "gameLevelId") == L("matchId"));
            if (match == null) return Invalid("Match " + L("matchId") + " not found");
            var players = Players(match.Item3);
            foreach (JObject s in scores.OfType<JObject>())
                if (players.Count > 0 && !players.Contains(N(s, "accountId"))) return Invalid("Account " + N(s, "accountId") + " does not play this match");
            foreach (JObject s in scores.OfType<JObject>())
                store.Get("scores").RemoveAll(x => N(x, "missionId") == N(t, "missionId") && N(x, "gameLevelId") == L("matchId") && N(x, "accountId") == N(s, "accountId"));
            foreach (JObject s in scores.OfType<JObject>())
                AddScore(N(s, "accountId"), N(t, "missionId"), L("gameId"), L("roundId"), L("matchId"), N(s, "points"), N(s, "timeTaken"));
            Advance(t, L("matchId"));
            return Ok();
        }

        // when both players of a match have a score, the winner goes on to a free place in the next round
        void Advance(JObject t, long levelId)
        {
            var levels = Levels(t).ToList();
            int at = levels.FindIndex(x => N(x.Item3, "gameLevelId") == levelId);
            if (at < 0) return;
            var scores = LevelScores(t, levels[at].Item3);
            if (scores.Select(s => N(s, "accountId")).Distinct().Count() < 2) return;
            long winner = N(scores[0], "accountId");
            var nextPack = levels.Select(x => x.Item2).Distinct().SkipWhile(p => p != levels[at].Item2).Skip(1).FirstOrDefault();
            if (nextPack == null || levels.Any(x => x.Item2 == nextPack && Players(x.Item3).Contains(winner))) return;
            var free = levels.FirstOrDefault(x => x.Item2 == nextPack && Players(x.Item3).Count < 2);
            if (free != null) ((JArray)free.Item3["players"]).Add(winner);
        }

        // ---------------------------------------------------------------- scores and ranks
        JObject AddScore(long accountId, long missionId, long gameId, long packId, long levelId, long points, long time)
        {
            JObject a = store.Find("accounts", "accountId", accountId);
            return store.Put("scores", new JObject { ["accountId"] = accountId, ["accountDisplay"] = T(a, "name"), ["missionId"] = missionId, ["gameId"] = gameId,
                ["packId"] = packId, ["gameLevelId"] = levelId, ["points"] = points, ["timeTaken"] = time, ["status"] = "COMPLETED",
                ["ticketsEarned"] = 0, ["gameType"] = S("gameType"), ["created"] = Store.Now });
        }

        JObject ScoreCreate(JObject me)
        {
            long points = L("points"), time = L("timeTaken");
            if (points == 0 && time == 0) return Invalid("A score needs points or a time");
            long level = L("gameLevelId") > 0 ? L("gameLevelId") : L("levelId");
            JObject m = L("missionId") > 0 ? store.FindMission(L("missionId")) : null;
            if (L("missionId") > 0 && m == null) return Invalid("Mission " + L("missionId") + " not found");
            var lv = m == null ? null : Levels(m).FirstOrDefault(x => N(x.Item3, "gameLevelId") == level);
            bool first = me != null && !store.Get("scores").Any(s => N(s, "accountId") == N(me, "accountId") && N(s, "missionId") == L("missionId") && N(s, "gameLevelId") == level);
            JObject score = AddScore(me == null ? 0 : N(me, "accountId"), L("missionId"), L("gameId"), L("packId"), level, points, time);
            long earned = lv == null ? 0 : N(lv.Item3, "ticketsEarned");
            if (first && earned > 0)   // a level's reward, once per account
            {
                score["ticketsEarned"] = earned;
                me["ticketsAvailable"] = N(me, "ticketsAvailable") + earned;
                me["ticketsEarned"] = N(me, "ticketsEarned") + earned;
            }
            if (m != null && store.Get("tournaments").Contains(m)) Advance(m, level);
            JObject r = Wrap(score.DeepClone());
            r["messages"] = Messages(me);
            return r;
        }

        // POINTS: scores outside missions; ACTIONS: challenge (mission) scores; CREATIONS: tournament scores.
        // TOP: best score, TOTAL: sum of points, TOTAL_COUNT: number of scores, TOTAL_TIME: sum of times.
        List<JObject> Ranks(string rankType, string sortField)
        {
            var missions = new HashSet<long>(store.Get("missions").Select(m => N(m, "missionId")));
            var tournaments = new HashSet<long>(store.Get("tournaments").Select(m => N(m, "missionId")));
            var scores = store.Get("scores").Where(s => N(s, "accountId") > 0 && (
                rankType == "ACTIONS" ? missions.Contains(N(s, "missionId")) :
                rankType == "CREATIONS" ? tournaments.Contains(N(s, "missionId")) : N(s, "missionId") == 0));
            var rows = scores.GroupBy(s => N(s, "accountId")).Select(g => {
                long value = sortField == "TOP" ? g.Max(s => N(s, "points")) : sortField == "TOTAL_COUNT" ? g.Count()
                    : sortField == "TOTAL_TIME" ? g.Sum(s => N(s, "timeTaken")) : g.Sum(s => N(s, "points"));
                JObject a = store.Find("accounts", "accountId", g.Key);
                return new JObject { ["owner"] = a == null ? new JObject { ["accountId"] = g.Key } : Short(a), ["scoreValue"] = value, ["countValue"] = g.Count(),
                    ["timeValue"] = g.Sum(s => N(s, "timeTaken")), ["updated"] = g.Max(s => N(s, "created")) };
            }).OrderByDescending(r => N(r, "scoreValue")).ThenBy(r => N(r, "updated")).ToList();
            for (int i = 0; i < rows.Count; i++)   // equal values share a rank
                rows[i]["rank"] = (i > 0 && N(rows[i], "scoreValue") == N(rows[i - 1], "scoreValue") ? T(rows[i - 1], "rank") : (i + 1).ToString());
            return rows;
        }

        JObject Leaderboard(JObject me)
        {
            string mode = S("leaderboardMode") == "" ? "GLOBAL" : S("leaderboardMode"), type = S("rankType") == "" ? "POINTS" : S("rankType"), sort = S("sortField") == "" ? "TOTAL" : S("sortField");
            var rows = Ranks(type, sort);
            if (mode == "FRIENDS")
            {
                var friends = me == null ? new List<long>() : Friends(N(me, "accountId"));
                if (me != null) friends.Add(N(me, "accountId"));
                rows = rows.Where(r => friends.Contains(N(r["owner"], "accountId"))).ToList();
            }
            JObject mine = me == null ? null : rows.FirstOrDefault(r => N(r["owner"], "accountId") == N(me, "accountId"));
            if (mine == null && me != null) mine = new JObject { ["owner"] = Short(me), ["rank"] = "", ["scoreValue"] = 0, ["countValue"] = 0, ["timeValue"] = 0 };
            var list = Bare(rows.Skip((int)L("start")).Take(L("limit") > 0 ? (int)L("limit") : 20));
            list["leaderboardMode"] = mode; list["rankType"] = type; list["sortField"] = sort; list["app"] = S("appKey"); list["userRank"] = mine;
            var r2 = Ok();
            r2["rankings"] = new JArray(list);
            return r2;
        }
    }
}
