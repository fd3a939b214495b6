/*
 * Destroys its game object once the attached particle system stops being alive.
 */
using System;
using UnityEngine;

[Serializable]
public class killParticleSystem : MonoBehaviour
{
    public virtual void Update()
    {
        if (!this.particleSystem.IsAlive())
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
}
