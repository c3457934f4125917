/*
 * Spawns pooled effect and projectile objects from a table of prefabs keyed by E_EFFECTTYPE, and
 * is reached through Singleton<EffectsManager>.Instance. Both creation methods scan effectPrefabs
 * in order and take instances through EffectPrefab.Create, which draws from ObjectPoolManager.
 * They apply Util.MaximizeBoundsForAR to what they return, and they return null when no usable
 * entry exists.
 */
using System;
using UnityEngine;

public partial class EffectsManager : Singleton<EffectsManager>
{
    /// <summary>
    /// Both methods search this linearly, so when two entries share a type, CreateEffect always
    /// uses the earlier one.
    /// </summary>
    public EffectPrefab[] effectPrefabs;

    [Serializable]
    public partial class EffectPrefab
    {
        public E_EFFECTTYPE type;
        public GameObject prefab;

        public GameObject Create(Vector3 position, Quaternion rotation)
        {
            return ObjectPoolManager.CreatePooled(prefab, position, rotation);
        }
    }

    /// <summary>
    /// Returns null when no entry matches. The optional player matters only for effects whose
    /// ImpactEffect has parentToPlayer set: such an effect is moved onto the player, given identity
    /// local rotation and unit scale, and gets the player as its parent.
    /// </summary>
    public GameObject CreateEffect(E_EFFECTTYPE type, Vector3 position, Quaternion rotation,
        NetworkedPlayer player = null)
    {
        for (int i = 0; i < effectPrefabs.Length; i++)
        {
            if (effectPrefabs[i].type == type)
            {
                GameObject go = effectPrefabs[i].Create(position, rotation);
                if (player != null)
                {
                    ImpactEffect impactEffect = go.GetComponent<ImpactEffect>();
                    if (impactEffect != null)
                    {
                        if (impactEffect.parentToPlayer)
                        {
                            go.transform.position = player.transform.position;
                            go.transform.localRotation = Quaternion.identity;
                            go.transform.localScale = Vector3.one;
                            impactEffect.parent = player;
                        }
                    }
                }

                Util.MaximizeBoundsForAR(go);

                return go;
            }
        }

        return null;
    }

    /// <summary>
    /// If the matched instance has no Projectile component, it is destroyed and the scan continues,
    /// so a later entry with the same type can still supply the projectile.
    /// </summary>
    public Projectile CreateProjectile(E_EFFECTTYPE type, Vector3 position, Quaternion rotation, bool isAuthority,
        NetworkedPlayer shooter, float damage, Collider[] ignoreColliders)
    {
        for (int i = 0; i < effectPrefabs.Length; i++)
        {
            if (effectPrefabs[i].type == type)
            {
                GameObject go = effectPrefabs[i].Create(position, rotation);
                Projectile projectile = go.GetComponent<Projectile>();
                if (projectile != null)
                {
                    projectile.Init(isAuthority, shooter, damage, ignoreColliders);

                    Util.MaximizeBoundsForAR(projectile.gameObject);

                    return projectile;
                }
                else
                {
                    DestroyImmediate(go);
                }
            }
        }

        return null;
    }
}
