/*
 * Status indicator that removes itself: after DestroyDelay seconds it plays ScaleOUT on its Anim
 * child, then destroys its GameObject two seconds later; Start begins this at once when
 * terminateItSelf is set.
 */
using UnityEngine;
using System.Collections;

public class SyncStatus : MonoBehaviour {

    public float DestroyDelay;
    public bool terminateItSelf;
    public ServerUserManager.SyncStatusType syncStatusType;

    void Start()
    {
        if (terminateItSelf)
        {
            Remove();
        }
    }

    void Update ()
    {
    
    }

    public void Remove()
    {
        StartCoroutine(RemoveRoutine());
    }

    IEnumerator RemoveRoutine()
    {
        yield return new WaitForSeconds(DestroyDelay);
        transform.FindChild("Anim").animation.Play("ScaleOUT");
        yield return new WaitForSeconds(2);
        GameObject.Destroy(this.gameObject);
    }
}
