// The scenes, which are not written: each scene name to the root scripts it holds, and what Unity's loader gives
// a serialized field that no scene filled. A script missing from the build is skipped with a log line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Scenes
    {
        // "A+B" puts components A and B on one object; "P/C" puts an object with C under the object of P.
        public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["LanguageSelection"] = new[] { "LanguageSelectionMenu" },
            ["PersistenceScene"] = new[]
            {
                "SceneController", "PersistencePanel+Canvas", "PreGameController", "PlayerManager+PlayerAirship+PlayerInputController", "HomeNationPanel",
                "GameDataCenter", "PlayerDataCenter", "WorldDataCenter", "RecordDataCenter", "AccountDataCenter",
                "GameDataCenter/AirframesManager", "GameDataCenter/DLCDataManager", "GameDataCenter/FleetDataManager", "GameDataCenter/GameItemManager",
                "GameDataCenter/HarvestDataManager", "GameDataCenter/LandscapeDataManager", "GameDataCenter/LootListDataManager", "GameDataCenter/MerchantManager",
                "GameDataCenter/NarrativeDataManager", "GameDataCenter/OfficerActiveSkillsDataManager", "GameDataCenter/OfficerDataManager",
                "GameDataCenter/OfficerPassiveSkillsDataManager", "GameDataCenter/OfficerSaveDefaultDataManager", "GameDataCenter/OfficerSaveNPCDataManager",
                "GameDataCenter/OfficerVisualDataManager", "GameDataCenter/ParasiteFighterDataManager", "GameDataCenter/PortsTravelDataManager",
                "GameDataCenter/ProductionFacilityDataManager", "GameDataCenter/ProjectilesDataManager", "GameDataCenter/QuestListDataManager",
                "GameDataCenter/RandomEncounterDataManager", "GameDataCenter/RecipeDataManager", "GameDataCenter/ScriptedEncounterDataManager",
                "GameDataCenter/ShipDefaultDataManager", "GameDataCenter/ShipPartDataManager", "GameDataCenter/ShipPartLayoutDataManager",
                "GameDataCenter/StoreManager", "GameDataCenter/StoryLineManager", "GameDataCenter/SupplyStationDataManager", "GameDataCenter/AchievementDatabase",
                "WorldDataCenter/IndustryWorldManager", "WorldDataCenter/ItemWorldManager", "WorldDataCenter/MerchantWorldManager",
                "WorldDataCenter/OfficerWorldManager", "WorldDataCenter/ShipWorldManager", "WorldDataCenter/PartWorldManager",
                "RecordDataCenter/TransactionRecordManager",
                "SoundManager", "CameraManager", "InputSystemManager", "DebugConsoleManager", "ServerTime", "TimeOfDay", "LocalizationManager",
                "NarrativeManager", "TimelineManager", "QuestManager", "QuestLogManager", "DLCManager", "AirshipStoreManager", "ObjectivePanel",
                "AchievementsManager", "ItemTrackingManager", "IndustryProductionManager", "OfficersManager", "IconSpriteManager", "PartManager",
                "AirshipManager", "GameOverManager", "KillFeedManager", "FloatingTextManager", "ShipControllerCanvas",
                "GlobalUiVisibilityManager", "GlobalTooltipPanel", "DebugCanvas",
            },
            ["MAINMENU"] = new[] { "MainMenuController", "CareerProfileCreation", "CareerProfileCreation/BackgroundCareerPanel", "CareerProfileCreation/StartingConfigurationPanel", "CareerProfileCreation/StartingInventoryPanel" },
            ["TRAVEL"] = new[] { "TravelController", "EncounterManager", "PortManager", "WorldOriginManager", "LocationPointsManager", "LandscapeManager", "ObjectPoolManager" },
            ["PORT"] = new[] { "PortController" },
            ["BATTLE"] = new[] { "BattleController", "GameManager", "AIManager", "AINavManager", "BulletPoolManager", "ProjectilesManager", "FiringArcManager", "OfficerSkillManager" },
            ["PVPMenu"] = new[] { "PVPMenuController" },
            ["PVP"] = new[] { "PVPController", "PVPBattleManager", "AIManager", "AINavManager", "NetworkBulletPoolManager", "ProjectilesManager", "FiringArcManager", "OfficerSkillManager" },
            ["Tutorial_Combat"] = new[] { "TutorialCombatController", "GameManager", "AIManager", "AINavManager", "BulletPoolManager", "ProjectilesManager", "FiringArcManager", "OfficerSkillManager" },
            ["Tutorial_Shipyard"] = new[] { "TutorialShipyardController" },
            ["Shipyard"] = new[] { "ShipEditorManager" },
            ["ShipyardLoadout"] = new[] { "ShipEditorLoadoutManager" },
            ["DriveSimulator"] = new[] { "DriveSimulatorManager" },
        };

        static readonly Assembly Game = Assembly.Load("Game");
        static Type[] gameTypes;

        public static void Register()
        {
            foreach (var entry in Table)
            {
                var roots = entry.Value;
                SceneManager.RegisterScene(entry.Key, scene => Build(scene, roots));
            }
        }

        // A type by its name (or full name): the game's first, then the stand-ins'.
        public static Type FindType(string name)
        {
            if (gameTypes == null)
            {
                var asms = new[] { Game, typeof(Object).Assembly };
                gameTypes = asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }).ToArray();
            }
            return gameTypes.FirstOrDefault(t => t.FullName == name) ?? gameTypes.FirstOrDefault(t => t.Name == name);
        }

        static void Build(Scene scene, string[] roots)
        {
            var loader = new Loader();
            var objects = new Dictionary<string, GameObject>();
            foreach (var root in roots)
            {
                var path = root.Split('/');
                var names = path[path.Length - 1].Split('+');
                var types = names.Select(FindType).ToArray();
                var missing = names.Where((n, i) => types[i] == null || !typeof(Component).IsAssignableFrom(types[i])).ToArray();
                if (missing.Length > 0) Debug.Log($"[host] {scene.name}: {string.Join(", ", missing)} not in the build; skipped");
                if (missing.Contains(names[0])) continue;
                var go = new GameObject(names[0], typeof(RectTransform));
                go.SetActive(false);
                if (path.Length > 1 && objects.TryGetValue(path[0], out var parent)) go.transform.SetParent(parent.transform, false);
                foreach (var t in types.Where(t => t != null && typeof(Component).IsAssignableFrom(t))) loader.roots.Add(go.AddComponent(t));
                objects[names[0]] = go;
            }
            foreach (var go in objects.Values) loader.FillObject(go);
            foreach (var c in loader.roots) DataAssets.Fill(c);
            foreach (var go in objects.Values) go.SetActive(true);
        }

        // Unity's loader for the fields no scene filled: empty arrays and lists, new serializable objects, "" strings,
        // the scene's own root for a reference of its type, else one blank placeholder per type.
        class Loader
        {
            public readonly List<Component> roots = new List<Component>();
            readonly Dictionary<(Type, bool), Object> placeholders = new Dictionary<(Type, bool), Object>();
            readonly HashSet<Type> filling = new HashSet<Type>();

            // The game's scripts on an object, those that [RequireComponent] added too; the engine's own components stay as added.
            public void FillObject(GameObject go)
            {
                foreach (var c in go.GetComponents<Component>())
                    if (c.GetType().Assembly == Game) Fill(c);
            }

            public void Fill(object target)
            {
                var type = target.GetType();
                if (!filling.Add(type)) return;
                try
                {
                    foreach (var f in SerializedFields(type))
                    {
                        var value = f.GetValue(target);
                        var filled = Value(f.FieldType, value, f.Name.Contains("prefab", StringComparison.OrdinalIgnoreCase));
                        if (!ReferenceEquals(filled, value) || f.FieldType.IsValueType) f.SetValue(target, filled);
                    }
                }
                finally { filling.Remove(type); }
            }

            static IEnumerable<FieldInfo> SerializedFields(Type type)
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)))
                            yield return f;
            }

            static bool IsSerializableClass(Type t) =>
                (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

            object Value(Type type, object value, bool prefab)
            {
                if (type == typeof(string)) return value ?? "";
                if (type.IsArray) return value ?? Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return value ?? Activator.CreateInstance(type);
                if (typeof(Object).IsAssignableFrom(type)) return value as Object != null ? value : Reference(type, prefab);
                if (IsSerializableClass(type))
                {
                    if (value == null)
                    {
                        if (filling.Contains(type) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && type.IsClass) return null;
                        value = Activator.CreateInstance(type, true);
                    }
                    Fill(value);
                }
                return value;
            }

            // A prefab (a field so named) is a blank asset, which doesn't run until it is instantiated; any other
            // component or GameObject is an object of the scene (a RectTransform serves 2D and 3D alike): one per type for the
            // game's scripts, one per field for the engine's own components and GameObjects, which no two fields share.
            // Art, sound and data are blank assets.
            Object Reference(Type type, bool prefab)
            {
                var root = prefab ? null : roots.FirstOrDefault(type.IsInstanceOfType);
                if (root != null) return root;
                bool sceneObject = !prefab && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
                bool shared = !sceneObject || type.Assembly == Game;
                if (shared && placeholders.TryGetValue((type, prefab), out var o)) return o;
                if (type.IsAbstract || type == typeof(Object) || type == typeof(Component)) return null;
                if (sceneObject)
                {
                    var go = new GameObject(type.Name, typeof(RectTransform));
                    go.SetActive(false);
                    o = type == typeof(GameObject) ? go : go.AddComponent(type);
                    if (o is Animator animator) animator.runtimeAnimatorController = (RuntimeAnimatorController)Assets.Default(typeof(RuntimeAnimatorController));
                    if (shared) placeholders[(type, prefab)] = o;
                    FillObject(go);
                    go.SetActive(true);
                    return o;
                }
                if (Assets.Default(type) is Object asset) return placeholders[(type, prefab)] = asset;
                o = placeholders[(type, prefab)] = Resources.CreatePlaceholder(type, type.Name);
                if (o is Component c) FillObject(c.gameObject);
                else if (o is ScriptableObject && type.Assembly == Game) Fill(o);
                return o;
            }
        }
    }
}
