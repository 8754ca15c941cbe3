/*
 * Tests that play the game through Game.Run in a fresh working folder, then read the skins back
 * from BodyCatalog and from the bodies' ModelSkinControllers. The callback given to Game.Run runs
 * after the plug-in component is added, and so after its Start. It runs before SetBodyPrefabs and
 * MakeAvailable, so a test can inspect or change the stock game before any availability callback
 * fires. Body indexes follow Game.BodyNames: 0 is the engineer, 1 the turret and 2 the walker
 * turret.
 */
using System;
using System.IO;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using Xunit;

// The plug-in, the catalog and the hooks are static: the tests run one after another, each in a game set up afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alternate_Engineer_Turrets.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Relative, so it resolves inside the folder the constructor makes current, matching the
        /// path BaseUnityPlugin builds from the GUID.
        /// </summary>
        private const string ConfigPath = "BepInEx/config/com.alriVia.Alternate_Engineer_Turrets.cfg";

        public PluginTests()
        {
            // Each test runs in an empty game folder of its own.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        }

        /// <summary>
        /// An unknown name gives BodyIndex -1, and GetBodySkins then returns an empty array rather
        /// than throwing.
        /// </summary>
        private static SkinDef[] CatalogSkins(string bodyName)
        {
            return BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyName));
        }

        /// <summary>
        /// Throws if the body lacks a ModelLocator; every body from Game.BuildBody has one.
        /// </summary>
        private static ModelSkinController SkinController(GameObject body)
        {
            return body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
        }

        [Fact]
        public void StartWritesTheConfigAndAddsSkinsOnceTheCatalogIsAvailable()
        {
            int stockSkinsAtStart = 0;
            Game.Run(bodies =>
            {
                string config = File.ReadAllText(ConfigPath);
                Assert.Contains("[Choose Turret Set]", config);
                Assert.Contains("Select the weapon set the turrets will use = 1", config);
                // Two stock skins here show that nothing was added before the catalog became
                // available.
                stockSkinsAtStart = SkinController(bodies[1]).skins.Length;
            });
            Assert.Equal(2, stockSkinsAtStart);
            // Two stock skins plus four added ones make six.
            Assert.Equal(6, CatalogSkins("EngiTurretBody").Length);
        }

        [Fact]
        public void TurretBodiesGetTheirFourSkinsAfterTheStockOnes()
        {
            GameObject[] game = null;
            Game.Run(bodies => game = bodies);
            foreach ((GameObject body, string prefix, string gun1, string gun2) in new[] { (game[1], "femengisentry", "MG82", "MG36"), (game[2], "femengisentrywalker", "G11", "PDW57") })
            {
                SkinDef[] skins = SkinController(body).skins;
                // Same reference: the controller and the catalog entry must hold one array, not
                // two copies that could drift apart.
                Assert.Same(skins, CatalogSkins(body.name));
                Assert.Equal(new[] { prefix + gun1, prefix + "monsoon" + gun1, prefix + gun2, prefix + "monsoon" + gun2 }, skins.Skip(2).Select((SkinDef s) => s.name));
                for (int i = 2; i < skins.Length; i++)
                {
                    // Even indexes are based on the default skin and odd ones on the mastery skin;
                    // for example, skins[3] must be based on skins[1].
                    Assert.Same(skins[i % 2], Assert.Single(skins[i].baseSkins));
                    // The icon's name is a path; backslashes become slashes so that GetFileName
                    // finds the file name on any OS.
                    Assert.Equal(skins[i].name + "Icon.png", Path.GetFileName(skins[i].icon.name.Replace('\\', '/')));
                    SkinDef.MeshReplacement meshReplacement = Assert.Single(skins[i].meshReplacements);
                    Assert.NotNull(meshReplacement.mesh);
                    // The first renderer, even where it is inactive, as the walker turret's is.
                    Assert.Equal(body.name.Replace("Body", "Mesh"), meshReplacement.renderer.gameObject.name);
                    // Awake is hooked with a no-op while the skins are built...
                    Assert.False(skins[i].awoken);
                }
            }
            // ...and unhooked after.
            Assert.True(ScriptableObject.CreateInstance<SkinDef>().awoken);
        }

        [Theory]
        [InlineData(1, "MG82", "G11")]
        [InlineData(2, "MG36", "PDW57")]
        public void EngineerGetsTheSkinsOfTheConfiguredTurretSet(int turretSet, string turretGun, string walkerGun)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // Written before Game.Run, so Bind reads this value instead of appending the default
            // entry.
            File.WriteAllText(ConfigPath, $"[Choose Turret Set]\nSelect the weapon set the turrets will use = {turretSet}\n");
            Game.Run();
            SkinDef[] skins = CatalogSkins("EngiBody");
            Assert.Equal(new[] { $"EngiAltTurretsSet{turretSet}", $"EngiAltTurretsMonsoonSet{turretSet}" }, skins.Skip(2).Select((SkinDef s) => s.name));
            // Set 1 pairs the turret's MG82 skin with the walker's G11 skin, and set 2 pairs MG36
            // with PDW57.
            Assert.Equal(new[] { "femengisentry" + turretGun, "femengisentrywalker" + walkerGun }, skins[2].minionSkinReplacements.Select((SkinDef.MinionSkinReplacement m) => m.minionSkin.name));
            Assert.Equal(new[] { "femengisentrymonsoon" + turretGun, "femengisentrywalkermonsoon" + walkerGun }, skins[3].minionSkinReplacements.Select((SkinDef.MinionSkinReplacement m) => m.minionSkin.name));
            Assert.Null(skins[2].unlockableDef);
            Assert.Empty(skins[2].projectileGhostReplacements);
            // Only the monsoon variant carries the lock and the four projectile ghost
            // replacements.
            Assert.Equal("EngiClearGameMonsoon", skins[3].unlockableDef.cachedName);
            Assert.Equal(4, skins[3].projectileGhostReplacements.Length);
        }

        [Fact]
        public void LoadedLanguageNamesTheNewSkins()
        {
            Language language = Game.Run();
            foreach (SkinDef skin in Game.BodyNames.SelectMany((string body) => CatalogSkins(body).Skip(2)))
            {
                // Lower-casing matches both "monsoon" in the turret skins and "Monsoon" in the
                // engineer's.
                Assert.Equal(skin.name.ToLowerInvariant().Contains("monsoon") ? "Experimental Tech" : "Combat Engineer", language.GetString(skin.nameToken));
            }
            // The stock token still resolves, so naming the new skins must not drop the game's own
            // strings.
            Assert.Equal("Default", language.GetString("DEFAULT_SKIN"));
        }

        [Fact]
        public void TurretBodyWithOneStockSkinLosesItsMonsoonSkinsAndSoDoesTheEngineer()
        {
            // ManualLogSource writes to Console, so redirecting it captures the warnings; finally
            // restores it even if Run throws.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // With only one stock skin, a monsoon skin based on skins[1] cannot be built.
                Game.Run(bodies => SkinController(bodies[1]).skins = SkinController(bodies[1]).skins.Take(1).ToArray());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "skinEngiTurretDefault", "femengisentryMG82", "femengisentryMG36" }, CatalogSkins("EngiTurretBody").Select((SkinDef s) => s.name));
            // The walker turret is untouched and keeps all six skins.
            Assert.Equal(6, CatalogSkins("EngiWalkerTurretBody").Length);
            // Without the turret's monsoon skins, the engineer's monsoon set fails too, while the
            // plain set survives.
            Assert.Equal(new[] { "EngiAltTurretsSet1" }, CatalogSkins("EngiBody").Skip(2).Select((SkinDef s) => s.name));
            foreach ((string skin, string body, string field, string cause) in new[]
            {
                ("femengisentrymonsoonMG82", "EngiTurretBody", "Base Skins", "System.IndexOutOfRangeException"),
                ("femengisentrymonsoonMG36", "EngiTurretBody", "Base Skins", "System.IndexOutOfRangeException"),
                ("EngiAltTurretsMonsoonSet1", "EngiBody", "Minion Skin Replacements", "System.InvalidOperationException")
            })
            {
                // Joined with Environment.NewLine because each log call is one Console.WriteLine.
                Assert.Contains(string.Join(Environment.NewLine,
                    $"[Warning:Alternate_Engineer_Turrets] Failed to add \"{skin}\" skin to \"{body}\"",
                    $"[Warning:Alternate_Engineer_Turrets] Field causing issue: {field}",
                    $"[Error  :Alternate_Engineer_Turrets] {cause}"), log.ToString());
            }
        }

        [Fact]
        public void MonsoonSkinHasNoLockWhenTheGameLacksTheUnlockable()
        {
            // Drops the unlockable after Start but before the catalog is available.
            Game.Run(bodies => ContentManager.unlockableDefs = ContentManager.unlockableDefs.Where((UnlockableDef def) => def.cachedName != "EngiClearGameMonsoon").ToArray());
            SkinDef monsoonSkin = CatalogSkins("EngiBody")[3];
            Assert.Equal("EngiAltTurretsMonsoonSet1", monsoonSkin.name);
            // A missing unlockable leaves the skin unlocked instead of failing to add it.
            Assert.Null(monsoonSkin.unlockableDef);
        }
    }
}
