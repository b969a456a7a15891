using System;
using System.Collections.Generic;
using LanrarixGames.EventSystem;
using UnityEngine;

namespace Framework.Gameplay
{
    // Container for node
    public class NodeContainer : MonoBehaviour, INodeType<NodeContainer>, IEquatable<NodeContainer>
    {
        //store x,y grid position
        private int _x, _y;

        // reference to sprite renderer
        private SpriteRenderer _renderer;

        // cache transform
        private Transform _trans;
        public Transform CachedTransform { get { return _trans; } }

        // store the x,y grid position
        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }

        // Center world position
        public Vector3 CenterPostion { get { return _trans.position; } }


        // store node objects
        private List<Actor> _nodeObjects;
        public List<Actor> NodeObjects
        {
            get { return _nodeObjects; }
        }

        /// <summary>
        /// Id is always -1, so IsSameType is true for any two nodes.
        /// </summary>
        public int Id { get { return -1; } }

        public bool Moveable { set; get; }

        /// <summary>
        /// CachedTransform and NodeObjects stay null until Awake has run.
        /// </summary>
        private void Awake()
        {
            _trans = transform;
            _nodeObjects = new List<Actor>(1);

            _renderer = GetComponentInChildren<SpriteRenderer>();
            // Every node starts moveable.
            Moveable = true;
        }

        // set sprite to node
        public void SetSprite(Sprite sprite)
        {
            _renderer.sprite = sprite;
        }

        public void AddObject(Actor actor)
        {
            // Duplicates are not checked, so an actor added twice is listed twice and RemoveObject
            // drops only the first entry.
            _nodeObjects.Add(actor);
        }

        public void RemoveObject(Actor actor)
        {
            _nodeObjects.Remove(actor);
        }

        // check if two node are same
        public bool IsSameType(NodeContainer node)
        {
            return Id == node.Id;
        }

        public void Remove()
        {
        }

        // get list of objects at certain node based on specific type
        public List<T> GetObjectsOfType<T>() where T : Actor
        {
            var listObjects = new List<T>();
            var filterType = typeof(T);
            foreach (var obj in NodeObjects)
            {
                // The type must match exactly: subclasses of T are not counted here, in
                // CountObjectOfType or in FirstObjectOfType.
                if (obj.GetType() == filterType)
                {
                    listObjects.Add((T)obj);
                }
            }
            return listObjects;
        }

        // check the object count based on object type
        public int CountObjectOfType<T>() where T : Actor
        {
            var count = 0;
            var filterType = typeof(T);
            foreach (var obj in NodeObjects)
            {
                if (obj.GetType() == filterType)
                {
                    count += 1;
                }
            }
            return count;
        }

        // get first object from the node list based on the type
        public T FirstObjectOfType<T>() where T : Actor
        {
            var filterType = typeof(T);
            foreach (var obj in NodeObjects)
            {
                if (obj.GetType() == filterType)
                {
                    return (T)obj;
                }
            }
            // Returns null when the node holds no actor of that type.
            return default(T);
        }

        // check if the nodes are equal to another node (Equatable interface)
        public bool Equals(NodeContainer other)
        {
            // Nodes are equal by grid position alone; other must not be null. List<T>.Contains and
            // IndexOf use this through IEquatable.
            return other.X == X && other.Y == Y;
        }

        public override string ToString()
        {
            return "Node (" + X + ", " + Y + ")";
        }
    }

    // node interface object to node object
    public interface INodeType<T>
    {
        int Id { get; }
        bool Moveable { get; set; }

        bool IsSameType(T node);
        void Remove();
    }
}
