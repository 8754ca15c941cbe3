/*
 * Adds four alternate skins to each of the two Engineer turret bodies and one pair of EngiBody
 * skins that switch the turrets over to them, with a config entry choosing which weapon pairing
 * the EngiBody skins use. Start loads the embedded asset bundle and hooks language loading so the
 * new name tokens resolve. It also asks for BodyCatalogInit to run once the body catalog is ready.
 * BodyCatalogInit saves the stock skin arrays and builds every turret skin before the EngiBody
 * skins, because the EngiBody skins find the turret skins by name in the catalog. Each builder
 * fills its SkinDef through TryCatchThrow, appends the skin only if every step succeeds, and
 * otherwise logs which step failed; while the skins are created, SkinDef.Awake is hooked to do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Alternate_Engineer_Turrets
{
    /// <summary>
    /// The GUID, display name and version in this attribute identify the plug-in to BepInEx, which
    /// creates this component and delivers its Unity messages, Start among them.
    /// </summary>
    [BepInPlugin("com.alriVia.Alternate_Engineer_Turrets", "Alternate_Engineer_Turrets", "1.0.0")]
    public class Alternate_Engineer_TurretsPlugin : BaseUnityPlugin
    {
        // Configs
        public static ConfigEntry<int> chooseTurretSet { get; set; }

        /// <summary>
        /// Static so that the static skin builders and hooks, which have no instance of their own,
        /// can reach this plug-in's logger. Start assigns it before registering the catalog
        /// callback, so it is set before any builder can log.
        /// </summary>
        internal static Alternate_Engineer_TurretsPlugin Instance { get; private set; }
        /// <summary>
        /// Yields null while Instance is unset, so logging through it before Start has assigned
        /// Instance would throw on the null logger.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// Holds every material whose shader LoadMaterialsWithReplacedShader has swapped, so those
        /// materials stay referenced for as long as the plug-in is loaded.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Shared by every icon and mesh load in the builders. Start loads it before registering
        /// BodyCatalogInit, so it is always set by the time any builder reads from it.
        /// </summary>
        private static AssetBundle assetBundle;

        // The bodies' skins as the game gave them, kept before this plug-in appends any.
        private static SkinDef[][] stockSkins;


        /// <summary>
        /// The order of steps matters. The config entry, Instance and the asset bundle are all in
        /// place before BodyCatalogInit is registered, because that callback reads
        /// chooseTurretSet.Value, logs through InstanceLogger and loads from assetBundle.
        /// Config.Bind returns the saved value if the entry already exists; otherwise it uses the
        /// default, 1.
        /// </summary>
        private void Start()
        {
            // Choose Turret Set config
            chooseTurretSet = Config.Bind("Choose Turret Set", "Select the weapon set the turrets will use", 1, "1) MG82 - G11 / 2) MG36 - PDW-57");
            // Init logger
            Instance = this;

            // Load asset bundle
            Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alternate_Engineer_Turrets.alriviaalternate_engineer_turrets");
            // The bundle is loaded from an embedded resource, and reads its assets from the stream,
            // so the stream stays open after Start ends. Every LoadAsset call below reads from this bundle.
            assetBundle = AssetBundle.LoadFromStream(manifestResourceStream);

            //init catalog and hooks
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Routes every call of Language.LoadStrings through LanguageLoadStrings. With
            // HookGen's endpoint manager, the first parameter of the hook delegate receives the
            // original method. This hook is never removed, so every language load passes through
            // it.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);
            ReplaceShaders();
        }

        private static void ReplaceShaders() { }

        /// <summary>
        /// Loads the shader once from the game's Addressables path and blocks until it is ready. It
        /// then takes each named material from the plug-in's bundle, gives it that shader, and
        /// records it in materialsWithRoRShader. A path with no material in the bundle gives null,
        /// so the shader assignment throws, and the remaining paths are never reached.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion makes the asynchronous Addressables load synchronous, so the
            // shader is a finished object before the loop starts, and the single load serves every
            // material in the list.
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string path in materialPaths)
            {
                Material material = assetBundle.LoadAsset<Material>(path);
                material.shader = shader;
                // The list only grows; calling the method twice with the same path adds the same
                // material twice.
                materialsWithRoRShader.Add(material);
            }
        }

        /// <summary>
        /// Calls the original first, so the language's own strings still load; the plug-in's tokens
        /// are then set on that same Language object. Every language that loads gets these twelve
        /// tokens, which map to only two display texts. The texts are English whatever language is
        /// chosen.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig(self);

            // Each token here must match, character for character, the nameToken that a builder
            // assigns. For example, the plain MG82 turret skin sets
            // ALRIVIA_SKIN_FEMENGISENTRYMG82_NAME, so it shows as "Combat Engineer".
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYMG82_NAME", "Combat Engineer");
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYMONSOONMG82_NAME", "Experimental Tech");

            // The walker turret tokens carry WALKER in the name, matching the builders for
            // EngiWalkerTurretBody.
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYWALKERG11_NAME", "Combat Engineer");
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYWALKERMONSOONG11_NAME", "Experimental Tech");

            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYMG36_NAME", "Combat Engineer");
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYMONSOONMG36_NAME", "Experimental Tech");

            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYWALKERPDW57_NAME", "Combat Engineer");
            self.SetStringByToken("ALRIVIA_SKIN_FEMENGISENTRYWALKERMONSOONPDW57_NAME", "Experimental Tech");

            // Both EngiBody set tokens are registered whatever chooseTurretSet says, even though
            // BodyCatalogInit adds the skins of only one set.
            self.SetStringByToken("ALRIVIA_SKIN_ENGIALTTURRETSSET1_NAME", "Combat Engineer");
            self.SetStringByToken("ALRIVIA_SKIN_ENGIALTTURRETSSET2_NAME", "Combat Engineer");

            // The monsoon variants of the EngiBody sets share the "Experimental Tech" text with
            // the monsoon turret skins.
            self.SetStringByToken("ALRIVIA_SKIN_ENGIALTTURRETSMONSOONSET1_NAME", "Experimental Tech");
            self.SetStringByToken("ALRIVIA_SKIN_ENGIALTTURRETSMONSOONSET2_NAME", "Experimental Tech");
        }
        /// <summary>
        /// Stands in for SkinDef.Awake while BodyCatalogInit holds the hook. Because orig is never
        /// called, the original Awake code is skipped for every SkinDef that awakens during that
        /// window, including each one made by ScriptableObject.CreateInstance in the builders.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {

        }
        /// <summary>
        /// Runs once the body catalog is available. It hooks SkinDef.Awake, saves the stock skins,
        /// and runs the eight turret builders and then two EngiBody builders, before removing the
        /// hook. The turret builders must come first, because the EngiBody builders look up turret
        /// skins by name and throw if none is found.
        /// </summary>
        private static void BodyCatalogInit()
        {
            // Awake is a non-public instance method, so these binding flags are needed; GetMethod
            // with only a name searches public members alone.
            MethodInfo awakeRoR = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // Added before any builder runs. ScriptableObject.CreateInstance calls Awake on the
            // new object, so with this hook in place each new SkinDef skips its original Awake.
            HookEndpointManager.Add(awakeRoR, (Action<Action<SkinDef>, SkinDef>)Nothing);
            // Clone copies only the outer array, so each inner array is shared at first. The
            // builders never write into an old inner array: Array.Resize makes a new one, and the
            // catalog slot is pointed at it. So each stockSkins entry keeps the skins as they were
            // before any append. For example, a turret body with stock [A, B] still reads [A, B]
            // here after its catalog slot becomes [A, B, plain].
            stockSkins = (SkinDef[][])BodyCatalog.skins.Clone();

            //EngiTurretBody skins
            AddEngiTurretBodyFemengisentryMG82Skin();
            // Each builder catches its own exceptions and logs them, so a failing skin is simply
            // missing and the next call still runs.
            AddEngiTurretBodyFemengisentrymonsoonMG82Skin();
            //EngiWalkerTurretBody skins
            AddEngiWalkerTurretBodyFemengisentrywalkerG11Skin();
            // The walker builders index into stockSkins by the walker body's own index, separate
            // from the stationary turret's entry.
            AddEngiWalkerTurretBodyFemengisentrywalkermonsoonG11Skin();
            //EngiTurretBody skins
            AddEngiTurretBodyFemengisentryMG36Skin();
            // Both weapon sets go on the turret bodies whatever the config says; only the EngiBody
            // skins below depend on chooseTurretSet.
            AddEngiTurretBodyFemengisentrymonsoonMG36Skin();
            //EngiWalkerTurretBody skins
            AddEngiWalkerTurretBodyFemengisentrywalkerPDW57Skin();
            // After these eight calls, each turret body has four skins more than its stock count
            // when all succeed. A body that started with two stock skins ends with six, the new
            // ones at indices 2 to 5.
            AddEngiWalkerTurretBodyFemengisentrywalkermonsoonPDW57Skin();
            //EngiBody skins
            if (chooseTurretSet.Value == 2)
            {
                // Only the value 2 picks this branch. Any other value, whether the default 1 or a
                // value such as 0 or 7, takes the else branch and adds set 1.
                AddEngiBodyEngiAltTurretsSet2Skin();
                AddEngiBodyEngiAltTurretsMonsoonSet2Skin();
            }
            else
            {
                // Set 1 points the minions at the MG82 stationary skins and the G11 walker skins,
                // the pairing the config description lists as option 1.
                AddEngiBodyEngiAltTurretsSet1Skin();
                AddEngiBodyEngiAltTurretsMonsoonSet1Skin();
            }

            // This is reached even if a skin failed, since every builder swallows its exceptions.
            // The delegate passed has the same type and target method as the one added, and is
            // what identifies the hook to remove. After removal, SkinDefs created elsewhere run
            // their normal Awake.
            HookEndpointManager.Remove(awakeRoR, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }

        /// <summary>
        /// Builds the plain MG82 skin for EngiTurretBody. It finds the body prefab, reaches the
        /// model through ModelLocator, and reads the model's ModelSkinController and every renderer
        /// under it. It then fills a new SkinDef step by step, appends it to the controller's
        /// skins, and stores that array in the catalog. The other nine builders repeat these steps
        /// with their own body, assets, base skin and replacements.
        /// </summary>
        private static void AddEngiTurretBodyFemengisentryMG82Skin()
        {
            string BodyName = "EngiTurretBody";
            string skinName = "femengisentryMG82";
            try
            {
                // FindBodyPrefab returns null for an unknown name, and the GetComponent call then
                // throws outside any TryCatchThrow. The log then shows the runtime's own message
                // instead of a step label.
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                // Passing true also collects renderers on inactive children; the first entry of
                // this array is the renderer that the mesh replacement targets.
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                // While BodyCatalogInit's hook is active, this CreateInstance call does not run
                // SkinDef's original Awake.
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                // LoadAsset returns null, without an exception, when the bundle has no sprite at
                // that path. A missing icon therefore leaves the icon unset, and the skin is still
                // added.
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentryMG82Icon.png");
                });
                // This name is the key that the EngiBody set 1 builders search for with First, so
                // renaming it without changing them makes those builders fail.
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYMG82_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Index 0 is taken as the body's first stock skin and used as the base. The
                    // sibling variants use stock skin 1, so each body needs at least two stock
                    // skins, or their Base Skins step throws.
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                // The plain turret skins set no unlockable; only the monsoon EngiBody skins look
                // one up.
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                // Empty arrays leave these lists with no entries while keeping the fields
                // non-null.
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                // Swaps in the bundle's mesh on the model's first renderer. If the model has no
                // renderers, indexing at 0 throws, and the skin is dropped with "Mesh
                // Replacements" logged. A mesh path missing from the bundle gives null rather than
                // an exception.
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretAmeli_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                // Array.Resize allocates a new array one longer, copies the old entries into it,
                // and assigns it back to the controller's field. The new skin takes the last slot,
                // so existing indices do not move: with two stock skins, this skin lands at index
                // 2.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Points the catalog's slot for this body at the controller's new array. That
                // makes the skin visible to later BodyCatalog.GetBodySkins lookups, while the
                // stockSkins snapshot keeps the old array.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                // Logs three parts: which skin and body failed, the step label carried as the
                // wrapping exception's message, and the inner exception raised by the failing
                // step.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon MG82 skin for EngiTurretBody. It shares the plain skin's mesh and
        /// renderer target, but has its own icon, name token and base skin.
        /// </summary>
        private static void AddEngiTurretBodyFemengisentrymonsoonMG82Skin()
        {
            string BodyName = "EngiTurretBody";
            string skinName = "femengisentrymonsoonMG82";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrymonsoonMG82Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYMONSOONMG82_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Stock skin 1 is the base for the variant skins, in contrast to index 0 for the
                    // plain turret skin. It is read from the stock skins kept before any skin was
                    // appended: on a body with a single stock skin, index 1 of the controller's
                    // array would be the plain skin appended just before.
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretAmeli_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // When both MG82 builders succeed, the EngiTurretBody slot holds the stock skins
                // followed by the plain and the monsoon MG82 skins, in that order.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the plain G11 skin for EngiWalkerTurretBody, following the same steps as the
        /// stationary turret builders but on the walker's model and controller.
        /// </summary>
        private static void AddEngiWalkerTurretBodyFemengisentrywalkerG11Skin()
        {
            string BodyName = "EngiWalkerTurretBody";
            string skinName = "femengisentrywalkerG11";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrywalkerG11Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYWALKERG11_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Index 0 of the walker controller's array is still the walker's first stock
                    // skin, since every append goes to the end.
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            // The G11 mesh goes on the first renderer of the walker model, which
                            // is a different renderer from the stationary turret's.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretG11_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon G11 skin for EngiWalkerTurretBody; its base comes from the walker's
        /// stock skin 1 in the snapshot.
        /// </summary>
        private static void AddEngiWalkerTurretBodyFemengisentrywalkermonsoonG11Skin()
        {
            string BodyName = "EngiWalkerTurretBody";
            string skinName = "femengisentrywalkermonsoonG11";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrywalkermonsoonG11Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYWALKERMONSOONG11_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // The index comes from the walker prefab, so this reads the walker's own saved
                    // stock array, not the stationary turret's.
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretG11_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // If this step is reached, the walker's catalog slot now ends with the plain and
                // the monsoon G11 skins.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the plain MG36 skin for EngiTurretBody. By now the MG82 pair may already sit at
        /// the end of the array, but index 0 is still the first stock skin.
        /// </summary>
        private static void AddEngiTurretBodyFemengisentryMG36Skin()
        {
            string BodyName = "EngiTurretBody";
            string skinName = "femengisentryMG36";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentryMG36Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYMG36_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            // The MG36 mesh targets the same first renderer as the MG82 mesh, so
                            // the two skins only differ in the mesh swapped in and in their icon
                            // and name.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretMG36_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                // If all earlier turret builders succeeded, this is the third skin appended to
                // EngiTurretBody, so the array grows from stock plus two to stock plus three.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon MG36 skin for EngiTurretBody, pairing the MG36 mesh with the saved
        /// stock skin 1 as its base.
        /// </summary>
        private static void AddEngiTurretBodyFemengisentrymonsoonMG36Skin()
        {
            string BodyName = "EngiTurretBody";
            string skinName = "femengisentrymonsoonMG36";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrymonsoonMG36Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYMONSOONMG36_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Uses the same saved stock index 1 as the monsoon MG82 skin, so both monsoon
                    // turret skins on this body share one base skin.
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretMG36_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the plain PDW57 skin for EngiWalkerTurretBody; its name is the one the EngiBody
        /// set 2 builder searches for.
        /// </summary>
        private static void AddEngiWalkerTurretBodyFemengisentrywalkerPDW57Skin()
        {
            string BodyName = "EngiWalkerTurretBody";
            string skinName = "femengisentrywalkerPDW57";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrywalkerPDW57Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYWALKERPDW57_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            // Loads the PDW-57E mesh from the bundle for the walker's first
                            // renderer.
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretPDW-57E_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon PDW57 skin for EngiWalkerTurretBody, the last turret skin added
        /// before any EngiBody skin.
        /// </summary>
        private static void AddEngiWalkerTurretBodyFemengisentrywalkermonsoonPDW57Skin()
        {
            string BodyName = "EngiWalkerTurretBody";
            string skinName = "femengisentrywalkermonsoonPDW57";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\femengisentrywalkermonsoonPDW57Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_FEMENGISENTRYWALKERMONSOONPDW57_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Meshes\\EngiTurretPDW-57E_Mesh.mesh"),
                            renderer = componentsInChildren[0]
                        }
                    };
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                // This is the fourth append to the walker body, so when all four walker builders
                // succeed, the walker's array ends at stock count plus four.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the set 1 skin for EngiBody. It replaces no mesh on the EngiBody model; instead
        /// its minion replacements name one skin for each turret body: plain MG82 for the
        /// stationary turret and plain G11 for the walker. It inherits everything else from the
        /// first stock EngiBody skin.
        /// </summary>
        private static void AddEngiBodyEngiAltTurretsSet1Skin()
        {
            string BodyName = "EngiBody";
            string skinName = "EngiAltTurretsSet1";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\EngiAltTurretsSet1Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_ENGIALTTURRETSSET1_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                // An empty list leaves the EngiBody model's meshes as the base skin has them.
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>();
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    // Each entry pairs a turret prefab with one of its skins, found by name in the
                    // catalog that the turret builders updated. First throws when no skin has that
                    // name, for example when the MG82 builder failed earlier. This whole EngiBody
                    // skin is then dropped and logged under "Minion Skin Replacements".
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                        new SkinDef.MinionSkinReplacement {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First((SkinDef s) => s.name == "femengisentryMG82")
                        },
                        new SkinDef.MinionSkinReplacement {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First((SkinDef s) => s.name == "femengisentrywalkerG11")
                        }
                    };
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                // Appended to EngiBody's controller like the turret skins, so the stock EngiBody
                // skins keep their indices.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the set 2 skin for EngiBody, the same as set 1 except that its minion
        /// replacements name the MG36 and PDW57 turret skins.
        /// </summary>
        private static void AddEngiBodyEngiAltTurretsSet2Skin()
        {
            string BodyName = "EngiBody";
            string skinName = "EngiAltTurretsSet2";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\EngiAltTurretsSet2Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_ENGIALTTURRETSSET2_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = null;
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>();
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                        new SkinDef.MinionSkinReplacement {
                            // The names searched for here must equal the skin names set by the
                            // plain MG36 and PDW57 builders.
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First((SkinDef s) => s.name == "femengisentryMG36")
                        },
                        new SkinDef.MinionSkinReplacement {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First((SkinDef s) => s.name == "femengisentrywalkerPDW57")
                        }
                    };
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon set 1 skin for EngiBody. Unlike the plain set, it also names an
        /// unlockable, four projectile ghost replacements and the monsoon turret skins as minion
        /// replacements.
        /// </summary>
        private static void AddEngiBodyEngiAltTurretsMonsoonSet1Skin()
        {
            string BodyName = "EngiBody";
            string skinName = "EngiAltTurretsMonsoonSet1";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\EngiAltTurretsMonsoonSet1Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_ENGIALTTURRETSMONSOONSET1_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    // Reads EngiBody's entry in the snapshot. The plain set skin appended just
                    // before sits at the end of the live array and never appears in this saved
                    // array.
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    // FirstOrDefault returns null instead of throwing when no unlockable has that
                    // cached name, which leaves the field null, as in the plain skins.
                    skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault((UnlockableDef def) => def.cachedName == "EngiClearGameMonsoon");
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>();
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                        new SkinDef.MinionSkinReplacement {
                            // Points both turret bodies at their monsoon skins; First throws here
                            // if either monsoon turret builder failed, so this skin would not be
                            // added.
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First((SkinDef s) => s.name == "femengisentrymonsoonMG82")
                        },
                        new SkinDef.MinionSkinReplacement {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First((SkinDef s) => s.name == "femengisentrywalkermonsoonG11")
                        }
                    };
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    // Maps four projectile prefabs, each loaded from Resources by path, to the
                    // ghost prefab used when this skin is active. Resources.Load returns null
                    // rather than throwing for a path with no asset, so a wrong path leaves a null
                    // in the pair and does not fail the step.
                    skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                    {
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiGrenadeProjectile"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiGrenadeGhostSkin2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiMine"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiMineGhost2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/SpiderMine"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/SpiderMineGhost2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiBubbleShield"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiSeekerGrenadeGhost2")
                        }
                    };
                });
                // Appended after the plain set 1 skin, so when both EngiBody builders succeed,
                // EngiBody ends with its stock skins, the plain set 1 skin and then this one.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the monsoon set 2 skin for EngiBody. It uses the same base, unlockable and
        /// projectile ghosts as monsoon set 1, but its minion skins are the monsoon MG36 and
        /// monsoon PDW57 turret skins.
        /// </summary>
        private static void AddEngiBodyEngiAltTurretsMonsoonSet2Skin()
        {
            string BodyName = "EngiBody";
            string skinName = "EngiAltTurretsMonsoonSet2";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                ModelLocator component = bodyPrefab.GetComponent<ModelLocator>();
                GameObject model = component.modelTransform.gameObject;
                ModelSkinController skinController = model.GetComponent<ModelSkinController>();
                Renderer[] componentsInChildren = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
                TryCatchThrow("Icon", delegate
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\Alternate_Engineer_Turrets\\Icons\\EngiAltTurretsMonsoonSet2Icon.png");
                });
                skin.name = skinName;
                skin.nameToken = "ALRIVIA_SKIN_ENGIALTTURRETSMONSOONSET2_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", delegate
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        stockSkins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)][1]
                    };
                });
                TryCatchThrow("Unlockable Name", delegate
                {
                    skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault((UnlockableDef def) => def.cachedName == "EngiClearGameMonsoon");
                });
                TryCatchThrow("Game Object Activations", delegate
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });
                TryCatchThrow("Renderer Infos", delegate
                {
                    skin.rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
                });
                TryCatchThrow("Mesh Replacements", delegate
                {
                    skin.meshReplacements = Array.Empty<SkinDef.MeshReplacement>();
                });
                TryCatchThrow("Minion Skin Replacements", delegate
                {
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                        new SkinDef.MinionSkinReplacement {
                            // Each lookup reads the live catalog array for that turret body, which
                            // holds the monsoon skins appended earlier in BodyCatalogInit.
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First((SkinDef s) => s.name == "femengisentrymonsoonMG36")
                        },
                        new SkinDef.MinionSkinReplacement {
                            minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                            minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First((SkinDef s) => s.name == "femengisentrywalkermonsoonPDW57")
                        }
                    };
                });
                TryCatchThrow("Projectile Ghost Replacements", delegate
                {
                    skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                    {
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiGrenadeProjectile"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiGrenadeGhostSkin2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiMine"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiMineGhost2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/SpiderMine"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/SpiderMineGhost2")
                        },
                        new SkinDef.ProjectileGhostReplacement {
                            projectilePrefab = Resources.Load<GameObject>("prefabs/projectiles/EngiBubbleShield"),
                            projectileGhostReplacementPrefab = Resources.Load<GameObject>("prefabs/projectileghosts/EngiSeekerGrenadeGhost2")
                        }
                    };
                });
                // This is the final append of BodyCatalogInit's set 2 branch; the hook on
                // SkinDef.Awake is removed right after this builder returns.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + BodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Runs one assignment step and turns any exception into one whose message is the step
        /// label. Because it rethrows, the first failing step ends the builder: later fields stay
        /// unset, the skin is never appended, and the builder's catch logs the label. A null action
        /// does nothing and counts as success.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                if (action == null)
                {
                    return;
                }
                action();
            }
            catch (Exception inner)
            {
                // The original exception is kept as InnerException, so the error the builders log
                // with LogError still carries the real failure and its stack trace.
                throw new Exception(message, inner);
            }
        }
    }
}
