/*
 * Copies a linked object's world position onto this object every frame, or on demand through
 * ForceUpdate; with no link it stays put.
 */
using UnityEngine;

public class ScrollLink : MonoBehaviour {
    GameObject _linkedObject;

    public void SetLinkedObject(GameObject baseObject) {
        _linkedObject = baseObject;
    }

    public void ForceUpdate() {
        Update();
    }

    void Update() {
        // Mimic this object's position with _match object's
        if (null != _linkedObject) {
            transform.position = _linkedObject.transform.position;
        }
    }
}
