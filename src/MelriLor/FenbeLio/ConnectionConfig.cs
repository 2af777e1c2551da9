namespace MelriLor.FenbeLio
{
    using UnityEngine;

    [System.Serializable]
    public class ConnectionConfig : ScriptableObject
    {
        /// <summary>
        /// Wraps the byte array so it serializes as one field on the asset.
        /// </summary>
        [System.Serializable]
        public struct SpecialByteArray
        {
            public byte[] Bytes;
        }

        public string AppKey;
        /// <summary>
        /// Combined with FenbeLioManager's control bytes to make the signing key.
        /// </summary>
        public SpecialByteArray AppSecretBytes;
        public string ServerURL;
    }
}
