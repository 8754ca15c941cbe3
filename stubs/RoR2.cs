// Stand-in for the game (RoR2), which can't be had here: its body catalog, the skin types the plug-in
// builds, its unlockables and its language, with only the members that the plug-in calls and that the
// example needs to play the game's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private readonly List<Action> callbacks = new List<Action>();

        private bool available;

        /// <summary>
        /// Calls back now if the resource is available, else when the game makes it available.
        /// </summary>
        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
                return;
            }
            callbacks.Add(callback);
        }

        public void MakeAvailable()
        {
            available = true;
            foreach (Action callback in callbacks)
            {
                callback();
            }
            callbacks.Clear();
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();

        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        /// <summary>
        /// The game's bodies; each body's skins are read from its model's ModelSkinController.
        /// </summary>
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = newBodyPrefabs.Select((GameObject body) => body.GetComponent<ModelLocator>()?.modelTransform?.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>()).ToArray();
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return bodyPrefabs.FirstOrDefault((GameObject body) => body.name == bodyName);
        }

        public static BodyIndex FindBodyIndex(GameObject bodyObject)
        {
            return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyObject);
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            return FindBodyIndex(FindBodyPrefab(bodyName));
        }

        public static SkinDef[] GetBodySkins(BodyIndex bodyIndex)
        {
            return (int)bodyIndex >= 0 && (int)bodyIndex < skins.Length ? skins[(int)bodyIndex] : Array.Empty<SkinDef>();
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = Array.Empty<SkinDef>();
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
        }
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        /// <summary>
        /// Set by Awake. The game sets a skin up when it is created; this stand-in only notes that it ran.
        /// </summary>
        public bool awoken;

        private void Awake()
        {
            awoken = true;
        }

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement
        {
            public GameObject projectilePrefab;
            public GameObject projectileGhostReplacementPrefab;
        }
    }

    public class Language
    {
        private readonly IDictionary<string, string> gameStrings;

        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public Language(IDictionary<string, string> gameStrings)
        {
            this.gameStrings = gameStrings;
        }

        /// <summary>
        /// Loads the language's strings afresh: whatever was set before is gone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            strings.Clear();
            foreach (KeyValuePair<string, string> gameString in gameStrings)
            {
                strings[gameString.Key] = gameString.Value;
            }
        }

        public void SetStringByToken(string token, string localizedString)
        {
            strings[token] = localizedString;
        }

        /// <summary>
        /// The token's text, or the token itself when it has none.
        /// </summary>
        public string GetString(string token)
        {
            return strings.TryGetValue(token, out string text) ? text : token;
        }
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        /// <summary>
        /// The game's unlockables, empty until the game sets them.
        /// </summary>
        public static UnlockableDef[] unlockableDefs = Array.Empty<UnlockableDef>();
    }
}
