using System.Runtime.Serialization;
using UnityEngine;

// Lets the BinaryFormatter of SaveGame write and read a Vector2 (not serializable by itself)
public class Vector2SerializationSurrogate : ISerializationSurrogate {
    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
        Vector2 vector = (Vector2)obj;
        // The key names must match SetObjectData. Renaming them stops older saves from being read.
        info.AddValue("x", vector.x);
        info.AddValue("y", vector.y);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
        // The formatter uses the returned boxed struct, and obj is left unfilled.
        return new Vector2(info.GetSingle("x"), info.GetSingle("y"));
    }
}
