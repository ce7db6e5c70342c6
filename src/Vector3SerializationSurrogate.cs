using System.Runtime.Serialization;
using UnityEngine;

// Lets the BinaryFormatter of SaveGame write and read a Vector3 (not serializable by itself)
public class Vector3SerializationSurrogate : ISerializationSurrogate {
    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
        Vector3 vector = (Vector3)obj;
        // The key names must match SetObjectData. Renaming any of them stops older saves from
        // being read.
        info.AddValue("x", vector.x);
        info.AddValue("y", vector.y);
        info.AddValue("z", vector.z);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
        // The formatter uses the returned boxed struct, and obj is left unfilled.
        return new Vector3(info.GetSingle("x"), info.GetSingle("y"), info.GetSingle("z"));
    }
}
