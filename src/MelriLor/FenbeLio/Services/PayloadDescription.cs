/*
 * Parses a payload's description from a server data tree and writes it back out under the same
 * seven keys. Parsing yields null unless guid, id, url, hash, alias, crc and version are all
 * found. Properties can be set only by the parser.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services {

    public class PayloadDescription {

        public PayloadDescription () {
        }

        #region Properties
        public string GUID { get; private set; }
        public string Alias { get; private set; }
        public string URL { get; private set; }
        public string Hash { get; private set; }
        public int ID { get; private set; }
        public int Version { get; private set; }
        public uint CRC { get; private set; }

        #endregion

        public static PayloadDescription CreateFromDataTree(IDictionary<string, object> dataTree) {
            // The whole incoming tree is logged at debug level before any key is checked.
            Log.Debug(JSON.Serialise(dataTree));
            string guid;
            int id;
            string url;
            string hash;
            string alias;
            // crc is read as a long, and the uint cast below keeps its low 32 bits; a value such
            // as 4294967295 fits in uint but not in int.
            long crc;
            int version;
            if(Helpers.TryGetTypedValue(dataTree, "guid", out guid)
                && Helpers.TryGetTypedValue(dataTree, "id", out id)
                && Helpers.TryGetTypedValue(dataTree, "url", out url)
                && Helpers.TryGetTypedValue(dataTree, "hash", out hash)
                && Helpers.TryGetTypedValue(dataTree, "alias", out alias)
                && Helpers.TryGetTypedValue(dataTree, "crc", out crc)
                && Helpers.TryGetTypedValue(dataTree, "version", out version)) {
                PayloadDescription emd = new PayloadDescription();
                emd.GUID = guid;
                emd.ID = id;
                emd.URL = url;
                emd.Hash = hash;
                emd.Alias = alias;
                emd.CRC = (uint)crc;
                emd.Version = version;
                return emd;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Writes the same keys the parser reads, with CRC stored as a uint.
        /// </summary>
        public Dictionary<string,object> ToDataTree() {
            var n = new Dictionary<string, object>();
            n.Add("guid", GUID);
            n.Add("id", ID);
            n.Add("url", URL);
            n.Add("hash", Hash);
            n.Add("alias", Alias);
            n.Add("crc", CRC);
            n.Add("version", Version);
            return n;
        }

        public override string ToString() {
            // CRC and Version are left out of this text.
            return string.Format("[PayloadDescription: GUID={0}, Alias={1}, URL={2}, Hash={3}, ID={4}]", GUID, Alias, URL, Hash, ID);
        }
    }
}
