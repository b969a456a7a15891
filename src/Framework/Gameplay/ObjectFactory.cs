/*
 * A singleton that loads every Actor prefab under the Resources folder "Object" at Awake and
 * indexes its game object by the actor's Type, so GetPrefab returns the prefab for a type number,
 * or null if none matches.
 */
namespace Framework.Gameplay
{
    using LanrarixGames.Util;
    using System.Collections.Generic;
    using UnityEngine;

    public class ObjectFactory : SingletonMonoBehaviour<ObjectFactory>
    {
        [SerializeField] private Actor[] _prefabs;
        private Dictionary<int, GameObject> _lookup;

        protected override void Awake()
        {
            base.Awake();

            _prefabs = Resources.LoadAll<Actor>("Object");
            _lookup = new Dictionary<int, GameObject>(_prefabs.Length);
            foreach (var item in _prefabs)
            {
                // Dictionary.Add throws on a repeated key, so each loaded prefab needs a distinct
                // Type.
                _lookup.Add(item.Type, item.gameObject);
            }
        }

        public GameObject GetPrefab(int type)
        {
            return _lookup.ContainsKey(type) ? _lookup[type] : null;
        }
    }

    [System.Serializable]
    public class ObjectFactoryData
    {
        [SerializeField] private int _type;
        public int Type { get => _type; }

        [SerializeField] private GameObject _prefab;
        public GameObject Prefab { get => _prefab; }
    }
}
