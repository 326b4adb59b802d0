using System;
using UnityEngine;

[Serializable]
public class TSR : ScriptableObject {
    public  Vector3    Position;
    public  Vector3    Scale;
    public  Quaternion Rotation;

    public TSR() {}
    public TSR(Vector3 position, Vector3 scale, Quaternion rotation) {
        this.Position = position;
        this.Scale    = scale;
        this.Rotation = rotation;
    }

    public TSR Clone() {
        TSR newTSR     = ScriptableObject.CreateInstance<TSR>();
        newTSR.Position = this.Position;
        newTSR.Scale    = this.Scale;
        newTSR.Rotation = this.Rotation;
        return newTSR;
    }
}
