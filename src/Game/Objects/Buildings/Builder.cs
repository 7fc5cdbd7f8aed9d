/*
 * Editor context-menu helpers that each walk every MeshRenderer under this object. SetMaterial
 * gives all of them one material. SetPartsAndColliders adds a Part with 10 health where no
 * Destroyable exists, and a MeshCollider where no Collider exists. SetDependents needs those Parts
 * and colliders: it box-casts down from each part and links it to the nearest Part below. Run
 * SetPartsAndColliders first, because SetDependents skips renderers that lack either component.
 */
using System.Linq;
using UnityEngine;

namespace Game.Objects.Buildings
{
public class Builder : MonoBehaviour
{
    [SerializeField] private Material material;

    [ContextMenu("SetMaterial")]
    public void SetMaterial()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        if (renderers != null && renderers.Length > 0)
        {
            foreach (var renderer in renderers)
            {
                renderer.material = material;
            }
        }
    }

    [ContextMenu("SetPartsAndColliders")]
    public void SetPartsAndColliders()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        if (renderers != null && renderers.Length > 0)
        {
            foreach (var renderer in renderers)
            {
                Part part;
                // Any existing Destroyable, not only a Part, stops a new Part from being added.
                if (renderer.GetComponent<Destroyable>() == null)
                {
                    part = renderer.gameObject.AddComponent<Part>();
                    part.SetMaxHealth(10f);
                }

                var collider = renderer.GetComponent<Collider>();
                if (collider == null)
                {
                    collider = renderer.gameObject.AddComponent<MeshCollider>();
                }

                // A collider that was already there and is not a MeshCollider is left unchanged;
                // only mesh colliders are made convex.
                if (collider != null && collider as MeshCollider != null)
                {
                    (collider as MeshCollider).convex = true;
                }
            }
        }
    }

    [ContextMenu("SetDependents")]
    public void SetDependents()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        if (renderers != null && renderers.Length > 0)
        {
            foreach (var renderer in renderers)
            {
                var part = renderer.GetComponent<Part>();
                if (part == null)
                    continue;
                var collider = renderer.GetComponent<Collider>();
                if (collider == null)
                    continue;

                // The cast starts 1.1 collider heights below the part's center, so the part's own
                // box is cleared. For a height of 4 it starts 4.4 below. The box half-extents
                // match the collider bounds, and the cast has no distance limit.
                var length = collider.bounds.size.y;

                var center = part.Center + Vector3.down * length * 1.1f;
                var hits = Physics.BoxCastAll(center, collider.bounds.size * 0.5f, Vector3.down);

                Debug.Log("hits done");
                Debug.DrawLine(center, center + Vector3.down * length * 0.5f, Color.red, 10f);

                if (hits != null && hits.Length > 0)
                {
                    var parts = new System.Collections.Generic.List<Part>();
                    foreach (var hit in hits)
                    {
                        Debug.Log("hit: " + hit.collider.gameObject.name);
                        if (hit.collider == collider)
                            continue;
                        var hittedPart = hit.collider.GetComponent<Part>();
                        if (hittedPart == null)
                            continue;

                        // If two parts would depend on each other, the lower one does not take the
                        // upper one as its support. When this part is at or above the hit part,
                        // the hit part's links are cleared instead, which breaks the cycle.
                        if (hittedPart.dependentParts != null && hittedPart.dependentParts.Contains(part))
                        {
                            if (part.Center.y < hittedPart.Center.y)
                            {
                                continue;
                            }
                            else
                            {
                                hittedPart.dependentParts = new Part[0];
                            }
                        }

                        parts.Add(hittedPart);
                    }

                    // Only one support is kept: the Part whose center is closest by squared
                    // distance, starting from index 0.
                    var index = 0;
                    if (parts.Count > 1)
                    {
                        var distance = (parts[0].Center - part.Center).sqrMagnitude;
                        for (var i = 1; i < parts.Count; ++i)
                        {
                            var localDistance = (parts[i].Center - part.Center).sqrMagnitude;
                            if (localDistance < distance)
                            {
                                distance = localDistance;
                                index = i;
                            }
                        }
                    }

                    if (parts.Count > 0)
                    {
                        part.dependentParts = new Part[] {parts[index]};
                    }
                    else
                    {
                        part.dependentParts = new Part[0];
                    }
                }
                else
                {
                    // A part with no hits gets an empty array, not null, so it ends with no
                    // supports.
                    part.dependentParts = new Part[0];
                }
            }
        }
    }
}
}
