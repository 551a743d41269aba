/*
 * Base component for combat-screen elements. Init stores the owning CFCombat and marks the object
 * initialized, logging when called again. Destroy, Clean and SetData are empty hooks for
 * subclasses.
 */
using UnityEngine;

public class CObject : MonoBehaviour
{
    public CFCombat CFCob
    {
        get;
        protected set;
    }

    protected bool IsInit
    {
        get;
        set;
    }

    public virtual void Init(CFCombat cfCob)
    {
        CFCob = cfCob;
        if (IsInit)
        {
            Debug.Log("CObject is Inited...");
        }
        IsInit = true;
    }

    public virtual void Destroy()
    {

    }

    public virtual void Clean()
    {
        
    }

    public virtual void SetData()
    {
        
    }

}
