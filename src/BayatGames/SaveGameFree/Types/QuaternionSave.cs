// Replacement for the Save Game Free library's QuaternionSave (the library is not in this
// project): a Quaternion in a form the serializers can write.
using System;
using UnityEngine;

namespace BayatGames.SaveGameFree.Types
{
    [Serializable]
    public struct QuaternionSave
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static implicit operator QuaternionSave(Quaternion value) => new QuaternionSave { x = value.x, y = value.y, z = value.z, w = value.w };

        public static implicit operator Quaternion(QuaternionSave value) => new Quaternion(value.x, value.y, value.z, value.w);
    }
}
