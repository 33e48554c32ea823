// Replacement for the Save Game Free library's Vector3Save (the library is not in this project): a
// Vector3 in a form the serializers can write.
using System;
using UnityEngine;

namespace BayatGames.SaveGameFree.Types
{
    [Serializable]
    public struct Vector3Save
    {
        public float x;
        public float y;
        public float z;

        public Vector3Save(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3Save(Vector3 value) => new Vector3Save(value.x, value.y, value.z);

        public static implicit operator Vector3(Vector3Save value) => new Vector3(value.x, value.y, value.z);
    }
}
