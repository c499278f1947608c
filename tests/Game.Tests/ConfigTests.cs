/*
 * These tests drive the remote configuration load end to end. Each test seeds the BackendHost
 * store (appConfigs, globalConfigs, assets) and sometimes a Defaults.json on disc. Start then
 * loads a scene, subscribes to the manager's four load events and runs frames until the loaded
 * event fires. The handlers copy the last invalid message, failure message and exception into
 * fields that the tests read after Start returns. Restart resets the engine while the store and
 * the disc file stay as they are, so a second Start shows what a new launch sees.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Remote configuration through the menus scene: FFMasterConfigurationFactoryScript.Start makes the manager (the
    // factory scripts' create methods run) and FFMaterialUpdater.SyncCoroutine loads resources, disc, then the server.
    public class ConfigTests : BackendHost
    {
        /// <summary>
        /// Hold the last message reported by the invalid and failure events. They are null until a
        /// load reports one, and each later report overwrites them, including reports from a Start
        /// after Restart in the same test.
        /// </summary>
        string lastInvalid, lastFailure;
        Exception lastException;

        /// <summary>
        /// Stores one appConfigs record with configVersion 1.0 whose configJson puts the given text
        /// under "keys". The text is spliced in as is, so it must be an object literal; for example
        /// "{}" gives the server no keys, and resources and disc values then stand.
        /// </summary>
        void ServerConfig(string keys) { store.Put("appConfigs", JObject.Parse("{configVersion:'1.0', configJson:{keys:" + keys + "}}")); }

        /// <summary>
        /// The disc layer of the configuration. Tests write it before Start to seed that layer and
        /// read it afterwards to see what the load saved back.
        /// </summary>
        static string DiscFile { get { return Path.Combine(EngineHost.DataPath, "Valtelor/Configuration/Defaults/Defaults.json"); } }

        // Starts the Player's first scene and runs frames until the configuration has loaded from every source.
        ValtelorConfigurationManager Start(string scene = "EntryScene")
        {
            // Points the settings at this host before the scene loads, so the server requests made
            // while loading reach this backend's store.
            Resources.Load<ApplicationSettings>("Settings/ApplicationSettings").HostMachine = Host;
            EngineHost.LoadScene(scene);
            // The handlers are attached only after this frame, so an event raised during the first
            // frame would not reach them.
            EngineHost.Frame();
            var cm = SingletonScript<ValtelorConfigurationManager>.Instance;
            bool loaded = false;
            // These lambdas stay subscribed to this manager after Start returns, which is how the
            // test reads lastFailure or lastException later.
            cm.onMasterConfigurationLoaded += p => loaded = true;
            cm.onMasterConfigurationLoadedInvalid += m => lastInvalid = m;
            cm.onMasterConfigurationLoadedFailure += m => lastFailure = m;
            cm.onMasterConfigurationLoadedException += e => lastException = e;
            Until(() => loaded);
            // Three more frames run after the loaded event, so the assertions see the state a few
            // frames after the load finished.
            Frames(3);
            return cm;
        }

        void Restart()
        {
            // Files on disc and the store survive the reset, and registering the scenes again lets
            // the next Start load EntryScene.
            EngineHost.Reset();
            Scenes.Register();
        }

        [Fact]
        public void LoadsAtStartWithServerOverDiscOverResourcesAndKeepsTheMergeOnDisc()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DiscFile));
            // The disc layer holds two keys and the server overrides only league_name. The
            // description must therefore come from disc, and index 1 of league_name from
            // resources.
            File.WriteAllText(DiscFile, "{keys:{league_name:[{idx:'0',val:'Disc League'}],league_description:[{idx:'0',val:'Disc text'}]}}");
            ServerConfig("{league_name:[{idx:'0',val:'Server League'}]}");
            var cm = Start();
            Assert.Equal("Server League", cm["league_name"].ToString());
            Assert.Equal("Disc text", cm["league_description"].ToString());
            Assert.Equal("Pro League", cm.GetConfigOptionForKeyIndex("league_name", "1").ToString());   // resources only
            Assert.True(cm["league_active"] as BoolConfigOption);
            Assert.Equal(4L, (long)(cm["league_mascot_count"] as LongConfigOption));
            Assert.Contains("Server League", File.ReadAllText(DiscFile));

            // a value changed on the server shows after a restart; with the server gone the disc copy stands in
            store.Get("appConfigs").Clear();
            // Clearing the collection first leaves a single appConfigs record holding the changed
            // value.
            ServerConfig("{league_name:[{idx:'0',val:'Changed'}]}");
            Restart();
            Assert.Equal("Changed", Start()["league_name"].ToString());
            // With the server stopped, the third Start can only get "Changed" from the disc copy
            // that the previous run wrote, and the failed request sets lastFailure.
            backend.Stop();
            Restart();
            Assert.Equal("Changed", Start()["league_name"].ToString());
            Assert.NotNull(lastFailure);
        }

        [Fact]
        public void ChosenLeagueIsReadByKeyIndexAndGroupAndSurvivesARestart()
        {
            // The server has no keys, so every league value comes from resources, where
            // league_name has indexes 0 and 1.
            ServerConfig("{}");
            var cm = Start();
            Assert.Equal("0", cm.GetSelectedIndexForKey("league_name"));
            Assert.Contains("league_logo", cm.GetKeysForGroup("LeagueInfoGroup"));
            Assert.Equal(new[] { "0", "1" }, cm.GetIndexValuesForKey("league_name").OrderBy(x => x));
            // Changing the selected index switches what the indexer returns for league_name
            // without a reload. After the restart, index 1 is still the selection for the group's
            // keys, such as atlas_mascot.
            MascotAtlasHelper.Instance.SelectedLeagueIndex = "1";
            Assert.Equal("Pro League", cm["league_name"].ToString());
            Assert.Equal("The stars of the game", cm.GetConfigOptionsForGroupIndex("LeagueInfoGroup", "1")["league_description"].ToString());
            Restart();
            cm = Start();
            Assert.Equal("1", cm.GetSelectedIndiciesForGroup("LeagueInfoGroup")["atlas_mascot"]);
            Assert.Equal("Pro League", cm["league_name"].ToString());
        }

        [Fact]
        public void FetchesConfiguredImagesAndSoundsAndReskinsTheMenuMaterial()
        {
            ServerConfig("{}");
            var cm = Start();
            // No frames run between each fetch and its assert, so for these resource-backed keys
            // the callback has already run when the fetch call returns.
            TextureFetchResponse image = default(TextureFetchResponse);
            cm.FetchImageForKey("league_logo", r => image = r);     // a web URL mapped to resources://
            Assert.True(image.ResourceIsValid());
            Assert.Equal("league_logo", image.Identifier);
            AudioFetchResponse sound = default(AudioFetchResponse);
            cm.FetchAudioForKey("sound_bg_menu", "menu", r => sound = r);
            Assert.True(sound.ResourceIsValid());
            // The master factory script's first material must have a texture, which shows that
            // Start reskinned the menu material from the configured image.
            var master = UnityEngine.Object.FindObjectOfType<FFMasterConfigurationFactoryScript>();
            Assert.NotNull(master.materials[0].material.mainTexture);
        }

        [Fact]
        public void FetchesAConfiguredImageAndSoundFromTheWebAndReportsAMissingOne()
        {
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAAEElEQVR4nGP4z8DAwMDAAAAHAgEAFpZ5sgAAAABJRU5ErkJggg==");
            // The image is stored base64 and the sound as text under the assets paths that the
            // server values below point to.
            store.Put("assets", JObject.FromObject(new { path = "cfg/logo.png", base64 = Convert.ToBase64String(png) }));
            store.Put("assets", JObject.FromObject(new { path = "cfg/menu.mp3", text = "RIFF" }));
            // Three server values point at Host/assets: the logo at index 1, the menu sound at
            // index 0, and atlas_mascot at index 1 to gone.png, which has no asset, so its fetch
            // fails.
            ServerConfig("{league_logo:[{idx:'1',val:'" + Host + "/assets/cfg/logo.png'}],sound_bg_menu:[{idx:'0',val:'"
                + Host + "/assets/cfg/menu.mp3'}],atlas_mascot:[{idx:'1',val:'" + Host + "/assets/cfg/gone.png'}]}");
            var cm = Start();
            // The responses are nullable so Until can wait until each callback has run once,
            // because these web fetches finish over later frames.
            TextureFetchResponse? image = null, missing = null;
            AudioFetchResponse? sound = null;
            cm.FetchImageForOption(cm.GetConfigOptionForKeyIndex("league_logo", "1") as ImageConfigOption, "logo", r => image = r);
            cm.FetchImageForOption(cm.GetConfigOptionForKeyIndex("atlas_mascot", "1") as ImageConfigOption, "gone", r => missing = r);
            cm.FetchAudioForKey("sound_bg_menu", r => sound = r);
            Until(() => image != null && sound != null && missing != null);
            Assert.Null(image.Value.Exception);
            Assert.Equal(2, image.Value.Resource.width);
            // A successful web fetch also writes the image under CONFIG_IMAGE_LOCATION in the
            // persistent data path, named after the identifier passed ("logo") plus .png.
            Assert.True(File.Exists(Path.Combine(MenuManager.Instance.PersistentDataPath, ValtelorConfigurationManager.CONFIG_IMAGE_LOCATION, "logo.png")));
            Assert.Null(sound.Value.Exception);
            Assert.NotNull(sound.Value.Resource);
            Assert.Null(missing.Value.Resource);
            // The failed fetch still calls back: Resource is null and the exception message names
            // the requested file.
            Assert.Contains("gone.png", missing.Value.Exception.Message);
        }

        [Fact]
        public void ProfileEditorListsTheConfiguredLeaguesAndMascots()
        {
            // Setting league_active to false for index 1 leaves only league 0 active, and a mascot
            // count of 6 for league 0 sets how many mascot toggles the editor builds.
            ServerConfig("{league_active:[{idx:'1',val:'false'}],league_mascot_count:[{idx:'0',val:'6'}]}");
            Start();
            Assert.Equal(new[] { "0" }, MascotAtlasHelper.Instance.activeLeagueIndicies);
            GameObject.Find("MainMenu").SendMessage("OnClickProfile");
            Frames(2);
            var profile = GameObject.Find("ProfileMenu").GetComponent<EditProfileActions>();
            // The league tab fills the grid with one toggle per active league. The mascot tab
            // needs one frame before its grid is read.
            GameObject.Find("leagueTab").GetComponent<UIToggle>().value = true;
            Assert.Equal(new[] { "0" }, profile.grid.GetChildList().Select(t => t.GetComponent<SetupPlayerToggle>()._leagueIndex));
            GameObject.Find("mascotTab").GetComponent<UIToggle>().value = true;
            Frames(1);
            Assert.Equal(new[] { "mascot01", "mascot02", "mascot03", "mascot04", "mascot05", "mascot06" },
                profile.grid.GetChildList().Select(t => t.GetComponent<SetupPlayerToggle>().mascot.spriteName));
            UIAtlas atlas = profile.grid.GetChild(0).GetComponent<SetupPlayerToggle>().mascot.atlas;   // the league's atlas, its texture fetched
            Assert.Equal("MascotAtlas0", atlas.name);
            Assert.NotNull(atlas.spriteMaterial.GetTexture("_MainTex"));
        }

        [Fact]
        public void GlobalConfigs47To49TuneTheNetworkBuffers()
        {
            ServerConfig("{}");
            // Ids 47, 48 and 49 set maxBufferSize, sendBufferCount and sendBufferDelay. Each
            // setting is a string parsed as int, int and float in that order.
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:47, setting:'512', active:true}"));
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:48, setting:'6', active:true}"));
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:49, setting:'0.5', active:true}"));
            Start();
            var loader = UnityEngine.Object.FindObjectOfType<BGLoadGlobalConfigs>();
            // The global config fetch finishes after Start returns, so the test waits on the
            // loader's completion flag before reading the statics.
            Until(loader.GlobalConfigFetchComplete);
            Assert.Equal(512, PFTNet.TcpProtocol.maxBufferSize);
            Assert.Equal(6, PFTNet.TcpProtocol.sendBufferCount);
            Assert.Equal(0.5f, PFTNet.TcpProtocol.sendBufferDelay);
            PFTNet.TcpProtocol.maxBufferSize = PFTNet.TcpProtocol.sendBufferCount = 200;   // the defaults again, for the network tests
            PFTNet.TcpProtocol.sendBufferDelay = 200f;
        }

        [Fact]
        public void GlobalConfigsThatAreNotNumbersLeaveTheBufferDefaults()
        {
            ServerConfig("{}");
            // Settings that don't parse, the empty string included, leave every static at 200, the
            // value that the other global-config test puts back.
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:47, setting:'big', active:true}"));
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:48, setting:'', active:true}"));
            store.Put("globalConfigs", JObject.Parse("{globalConfigId:49, setting:'soon', active:true}"));
            Start();
            var loader = UnityEngine.Object.FindObjectOfType<BGLoadGlobalConfigs>();
            Until(loader.GlobalConfigFetchComplete);
            Assert.Equal(200, PFTNet.TcpProtocol.maxBufferSize);
            Assert.Equal(200, PFTNet.TcpProtocol.sendBufferCount);
            Assert.Equal(200f, PFTNet.TcpProtocol.sendBufferDelay);
        }

        [Fact]
        public void AServerConfigThatIsNotJsonIsReportedAndTheLoadFinishes()
        {
            // Here configJson is a string holding cut-off JSON rather than an object. Parsing it
            // throws, the exception event reports it, the loaded event still fires, and
            // league_name keeps its resources value.
            store.Put("appConfigs", JObject.Parse("{configVersion:'1.0', configJson:'{keys:{league_name:['}"));
            var cm = Start();
            Assert.IsAssignableFrom<Newtonsoft.Json.JsonException>(lastException);
            Assert.Equal("Classic League", cm["league_name"].ToString());
        }

        [Fact]
        public void ProcessorsReportAnInvalidServerAnswerAndAnUnreadableDiscCopy()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DiscFile));
            // A disc file holding the JSON literal null is reported as "Malformed Data". With no
            // appConfigs stored, the server answer is reported as invalid, and resources supply
            // league_name.
            File.WriteAllText(DiscFile, "null");
            var cm = Start();                                       // no configuration stored for version 1.0
            Assert.Equal("No configuration for version 1.0", lastInvalid);
            Assert.Equal("Classic League", cm["league_name"].ToString());
            Assert.Equal("Malformed Data", lastFailure);
        }

        [Fact]
        public void ADiscCopyThatIsNotJsonIsReportedAndTheLoadGoesOnToTheServer()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DiscFile));
            // Cut-off disc JSON raises a JsonException, yet the load still goes on to the server
            // and then rewrites the disc file with the merged result.
            File.WriteAllText(DiscFile, "{keys:{league_name:[");
            ServerConfig("{league_name:[{idx:'0',val:'Server League'}]}");
            var cm = Start();
            Assert.IsAssignableFrom<Newtonsoft.Json.JsonException>(lastException);
            Assert.Equal("Server League", cm["league_name"].ToString());
            Assert.Contains("Server League", File.ReadAllText(DiscFile));   // the bad copy is replaced
        }

        [Fact]
        public void ConfigurationUnitTestScriptsRunAgainstTheManager()
        {
            ServerConfig("{}");
            // Console output is captured for the scene's run and put back in finally, so a failing
            // Start doesn't leave Console redirected for other tests.
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try { Start("ConfigUnitTests"); Frames(5); }
            finally { Console.SetOut(console); }
            // The ConfigUnitTests scene adds the test processor to the manager's object, and its
            // scripts write to Console, where the log catches them.
            Assert.NotNull(SingletonScript<ValtelorConfigurationManager>.Instance.GetComponent<TestDefaultConfigurationProcessor>());
            Assert.Contains("Because we said so.", log.ToString());   // TestLoading heard the test processor's resources load
            Assert.Contains("Malformed Data", log.ToString());
        }

        [Fact]
        public void MasterUnitTestFactoryLeavesTheTestProcessorIdleUntilAskedForDiscAndServer()
        {
            // The test processor reads its own disc copy under Configuration/Test, seeded here
            // with an empty keys object.
            string disc = Path.Combine(EngineHost.DataPath, "Valtelor/Configuration/Test/Defaults.json");
            Directory.CreateDirectory(Path.GetDirectoryName(disc));
            File.WriteAllText(disc, "{keys:{}}");
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // This scene's factory adds the test processor without starting a load. The
                // absence of its resources message after five frames is the check.
                var test = Start("ConfigMasterUnitTests").GetComponent<TestDefaultConfigurationProcessor>();
                Frames(5);
                Assert.DoesNotContain("Because we said so.", log.ToString());     // no load at startup
                test.ReadDefaultsFromDisc();
                test.GetDefaultsFromServer();
                // TestLoading hears the disc copy (the stubbed parse calls it invalid) and the server's invalid answer
                Until(() => log.ToString().Contains("{keys:{}}") && log.ToString().Contains("Hey! Something was invalid... : No configuration for version 1.0"));
            }
            finally { Console.SetOut(console); }
        }
    }
}
