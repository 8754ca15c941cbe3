// The start: plays the mod loader's and the game's part with the stand-ins in stubs/, then prints each
// body's skins. Run it from the game's folder, where the plug-in keeps its config file.
using System;
using System.Collections.Generic;
using System.Linq;
using Alternate_Engineer_Turrets;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

Language language = Game.Run();
foreach (string bodyName in Game.BodyNames)
{
    Console.WriteLine(bodyName);
    SkinDef[] skins = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyName));
    for (int i = 0; i < skins.Length; i++)
    {
        SkinDef skin = skins[i];
        Console.WriteLine($"  [{i}] {skin.name} \"{language.GetString(skin.nameToken)}\"");
        Show("base skin", skin.baseSkins?.Select((SkinDef s) => s.name));
        Show("mesh", skin.meshReplacements?.Select((SkinDef.MeshReplacement m) => $"{m.mesh.name} on {m.renderer.gameObject.name}"));
        Show("icon", skin.icon == null ? null : new[] { skin.icon.name });
        Show("minion skin", skin.minionSkinReplacements?.Select((SkinDef.MinionSkinReplacement m) => $"{m.minionSkin.name} on {m.minionBodyPrefab.name}"));
        Show("unlock", skin.unlockableDef == null ? null : new[] { skin.unlockableDef.cachedName });
        Show("projectile ghost", skin.projectileGhostReplacements?.Select((SkinDef.ProjectileGhostReplacement p) => $"{p.projectilePrefab.name} -> {p.projectileGhostReplacementPrefab.name}"));
    }
}

static void Show(string label, IEnumerable<string> values)
{
    foreach (string value in values ?? Enumerable.Empty<string>())
    {
        Console.WriteLine($"      {label}: {value}");
    }
}

/// <summary>
/// The game's part: its bodies, each a prefab with a ModelLocator whose model holds a ModelSkinController
/// with two stock skins and renderers below it, its unlockables and its language.
/// </summary>
public static class Game
{
    public static readonly string[] BodyNames = { "EngiBody", "EngiTurretBody", "EngiWalkerTurretBody" };

    private static readonly Dictionary<string, string> gameStrings = new Dictionary<string, string>
    {
        ["DEFAULT_SKIN"] = "Default",
        ["ALT1_SKIN"] = "Mastery"
    };

    /// <summary>
    /// Sets the game up afresh, loads the plug-in as the loader does, lets the game change its bodies
    /// (alterGame, for tests) before the body catalog is made available, then loads a language.
    /// </summary>
    public static Language Run(Action<GameObject[]> alterGame = null)
    {
        BodyCatalog.availability = new ResourceAvailability();
        ContentManager.unlockableDefs = new[] { "Characters.Engineer", "EngiClearGameMonsoon" }
            .Select((string cachedName) => { UnlockableDef def = ScriptableObject.CreateInstance<UnlockableDef>(); def.cachedName = cachedName; return def; })
            .ToArray();
        GameObject[] bodies = BodyNames.Select(BuildBody).ToArray();

        new GameObject("BepInEx_Manager").AddComponent<Alternate_Engineer_TurretsPlugin>();

        alterGame?.Invoke(bodies);
        BodyCatalog.SetBodyPrefabs(bodies);
        BodyCatalog.availability.MakeAvailable();
        Language language = new Language(gameStrings);
        language.LoadStrings();
        return language;
    }

    private static GameObject BuildBody(string bodyName)
    {
        GameObject body = new GameObject(bodyName);
        GameObject model = new GameObject("mdl" + bodyName.Replace("Body", ""));
        model.transform.parent = body.transform;
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        foreach (string part in new[] { "Mesh", "ArmorMesh" })
        {
            GameObject rendererObject = new GameObject(bodyName.Replace("Body", part));
            rendererObject.transform.parent = model.transform;
            rendererObject.AddComponent<Renderer>();
            // The walker turret's first renderer is hidden until it deploys.
            rendererObject.SetActive(bodyName != "EngiWalkerTurretBody" || part != "Mesh");
        }
        model.AddComponent<ModelSkinController>().skins = new[] { "DEFAULT_SKIN", "ALT1_SKIN" }.Select((string token) =>
        {
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = "skin" + bodyName.Replace("Body", token == "DEFAULT_SKIN" ? "Default" : "Alt1");
            skin.nameToken = token;
            skin.rootObject = model;
            return skin;
        }).ToArray();
        return body;
    }
}
