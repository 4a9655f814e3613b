/*
 * Release returns the assigned ParachuteParent object to the object pool.
 */
using UnityEngine;

public class ParachuteRelease : MonoBehaviour
{

    public GameObject ParachuteParent; 

    private void Release()
    {
        ObjectPoolManager.Instance.Release(ParachuteParent);
    }



}
