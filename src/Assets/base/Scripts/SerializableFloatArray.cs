using System;

// One row of UIElement.positions, which the serializer can't store as float[][].
[Serializable]
public class SerializableFloatArray
{
	public float[] values;
}
