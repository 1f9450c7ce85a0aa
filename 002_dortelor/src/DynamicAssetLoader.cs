/*
 * Loads prefabs and resources when the scene that owns this object starts its transition in, and
 * destroys them when that scene finishes its transition out. Awake finds the owning scene from the
 * nearest ancestor whose name starts with Root_, scans the sibling MonoBehaviours for fields
 * tagged DynamicAsset, and subscribes to the screen events. LoadObjects instantiates the prefabs
 * listed in assetPaths, fills each tagged field and tracks every instance it creates.
 * UnLoadObjects clears those fields, destroys the tracked instances and asks Unity to release
 * unused assets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class DynamicAssetLoader : MonoBehaviour
{
    public event Action<GameObject> OnGameObjectLoaded;

    public event Action<UnityEngine.Object> OnAssetLoaded;

    /// <summary>
    /// Instances this loader created; UnLoadObjects destroys each one. Plain assets assigned to
    /// non-GameObject fields are not added here.
    /// </summary>
    private List<UnityEngine.Object> _loadedObjects;

    private Scenes _parentScene;

    [SerializeField] private string[] assetPaths;

    /// <summary>
    /// Dictionary key pairing a tagged field with the component that owns it. Default struct
    /// equality compares both members, so the same field on two components gives two entries.
    /// </summary>
    private struct MemberAsset
    {
        public FieldInfo field;
        public object instance;
    }
    
    private Dictionary<MemberAsset, DynamicAsset> _memberAssets;

    private void Awake() {
        _loadedObjects = new List<UnityEngine.Object>();
        _memberAssets = new Dictionary<MemberAsset, DynamicAsset>();

        var parent = gameObject.transform;
        // The search starts at this object itself, so its own name can carry the prefix.
        while(parent != null && !parent.name.StartsWith("Root_")) {
            parent = parent.parent;
        }

        var parentSceneStr = string.Empty;
        if(parent != null) {
            // Drops the five-character Root_ prefix, so an ancestor named Root_X gives the enum
            // name X. If no ancestor matches, the empty string reaches Enum.Parse, which throws.
            parentSceneStr = parent.name.Substring(5);
        }

        _parentScene = (Scenes)Enum.Parse(typeof(Scenes), parentSceneStr);

        var monoBehaviours = gameObject.GetComponents<MonoBehaviour>();
        foreach(var monoBehaviour in monoBehaviours) {
            // Instance fields only; this call does not return private fields declared on a base
            // class, so tags on those are not seen.
            var fields = monoBehaviour.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach(var field in fields) {
                foreach(var attribute in field.GetCustomAttributes(typeof(DynamicAsset), false)) {
                    var memberAsset = new MemberAsset();
                    memberAsset.field = field;
                    memberAsset.instance = monoBehaviour;
                    // Assigns through the indexer instead of Add, so a field carrying more than
                    // one DynamicAsset keeps the last one.
                    _memberAssets[memberAsset] = attribute as DynamicAsset;
                }
            }
        }

        EventManager.AddListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
        EventManager.AddListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);
        // The transition-in event for the current screen may already have fired before this object
        // woke, so loading starts now with a synthetic event; the handler ignores the null target.
        if(ScreenManager.Initialized && ScreenManager.Instance.CurrentScreen == _parentScene) {
            OnScreenTransitionInStart(new ScreenEvent.ScreenEvent() { id = _parentScene }, null);
        }
    }

    private void OnDestroy() {
        EventManager.RemoveListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
        EventManager.RemoveListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);        
    }

    private void OnScreenTransitionOutComplete(ScreenEvent.ScreenEvent evt, object target) {
        if(evt.id == _parentScene) {
            UnLoadObjects();
        }
    }

    public void OnScreenTransitionInStart(ScreenEvent.ScreenEvent evt, object target) {
        if(evt.id == _parentScene) {
            LoadObjects();
        }
    }

    private void LoadObjects() {
        for(var a = 0; a < assetPaths.Length; a++) {
            var loadedAsset = Resources.Load<GameObject>(assetPaths[a]);
            var instance = Instantiate(loadedAsset) as GameObject;
            // false keeps the prefab's local transform values instead of preserving its world
            // position under the new parent.
            instance.transform.SetParent(gameObject.transform, false);
            // Instantiate appends (Clone) to the name, so this restores the asset's own name.
            instance.name = loadedAsset.name;
            if(OnGameObjectLoaded != null) {
                OnGameObjectLoaded(instance);
            }
            _loadedObjects.Add(instance);
        }

        foreach(var kvp in _memberAssets) {
            var loadedAsset = Resources.Load(kvp.Value.assetPath);
            Debug.Assert(loadedAsset != null, "Failed to dynamically load: " + kvp.Value.assetPath);

            // The field type decides the handling. A component type means the asset is a prefab to
            // instantiate, and the field gets that component from the instance. GameObject gets
            // the instance itself. Any other type gets the loaded asset object unchanged.
            if(typeof(MonoBehaviour).IsAssignableFrom(kvp.Key.field.FieldType)) {
                var instance = Instantiate(loadedAsset) as GameObject;
                // An empty childPath parents the instance under this object; otherwise
                // Transform.Find looks up the named descendant path.
                instance.transform.SetParent(kvp.Value.childPath == string.Empty ? gameObject.transform : gameObject.transform.Find(kvp.Value.childPath), false);
                instance.name = loadedAsset.name;
                _loadedObjects.Add(instance);

                var monoBehaviour = instance.GetComponent(kvp.Key.field.FieldType) as MonoBehaviour;
                kvp.Key.field.SetValue(kvp.Key.instance, monoBehaviour);

                if(OnGameObjectLoaded != null) {
                    OnGameObjectLoaded(instance);
                }
            }
            else if(typeof(GameObject) == kvp.Key.field.FieldType) {
                var instance = Instantiate(loadedAsset) as GameObject;
                instance.transform.SetParent(kvp.Value.childPath == string.Empty ? gameObject.transform : gameObject.transform.Find(kvp.Value.childPath), false);
                instance.name = loadedAsset.name;
                _loadedObjects.Add(instance);

                kvp.Key.field.SetValue(kvp.Key.instance, instance);

                if(OnGameObjectLoaded != null) {
                    OnGameObjectLoaded(instance);
                }
            }
            else {
                // Assets that are not instantiated are not tracked in _loadedObjects; they are let
                // go only by clearing the field and by the UnloadUnusedAssets call.
                kvp.Key.field.SetValue(kvp.Key.instance, loadedAsset);

                if(OnAssetLoaded != null) {
                    OnAssetLoaded(loadedAsset);
                }
            }
        }
    }

    private void UnLoadObjects() {
        foreach(var kvp in _memberAssets) {
            // Fields are cleared before UnloadUnusedAssets, so the scripts no longer hold
            // references to the loaded assets.
            kvp.Key.field.SetValue(kvp.Key.instance, null);
        }

        while(_loadedObjects.Count > 0) {
            var loadedObject = _loadedObjects[0];
            _loadedObjects.RemoveAt(0);
            Destroy(loadedObject);
        }

        // Asks Unity to release loaded assets that nothing references any more.
        Resources.UnloadUnusedAssets();
    }
}
