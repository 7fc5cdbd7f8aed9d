// Stand-in for Unity's renderers (UnityEngine Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer, LineRenderer): plain holders of their materials and points; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        private Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !ReferenceEquals(m.owner, this))
            {
                m = new Material(m) { name = m.name + " (Instance)", owner = this };
                m_Materials[i] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public float time { get; set; } = 5f;

        public void Clear()
        {
            points.Clear();
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        // Sets as many points as both the array and positionCount hold; the count stays.
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
    }
}
