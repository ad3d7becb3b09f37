/*
 * Converts MatchState and InterestInfo objects to byte arrays and back with BinaryFormatter. When
 * reading, a KnownTypesBinder is set as the binder that resolves the types named in the stream.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace FourteenOneEngine.Serialization
{
    public class BinarySerializer
    {
        public BinarySerializer()
        {
            
        }

        public byte[] SerializeMatchState(MatchState state)
        {
            byte[] array = null;
            var bf = new BinaryFormatter();

            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, state);
                // After Serialize the stream position is at the end, so it is moved back to the
                // start before the bytes are copied out.
                ms.Seek(0, SeekOrigin.Begin);
                array = new byte[ms.Length];
                // The length is cast to int to fit the array API, which limits a payload to
                // int.MaxValue bytes.
                ms.Read(array, 0, (int)ms.Length);
            }

            return array;
        }

        public MatchState DeserializeMatchState(byte[] byteArray)
        {
            MatchState state = null;
            var bf = new BinaryFormatter { Binder = new KnownTypesBinder() };

            using (MemoryStream ms = new MemoryStream(byteArray))
            {
                // Because of "as", a payload that deserializes to some other type gives null
                // instead of an exception, while malformed bytes still throw.
                state = bf.Deserialize(ms) as MatchState;
            }

            return state;
        }

        public byte[] SerializeDiscoveryInfo(InterestInfo info)
        {
            byte[] array = null;
            var bf = new BinaryFormatter();

            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, info);
                ms.Seek(0, SeekOrigin.Begin);
                array = new byte[ms.Length];
                ms.Read(array, 0, (int)ms.Length);
            }

            return array;
        }

        public InterestInfo DeserializeDiscoveryInfo(byte[] byteArray)
        {
            InterestInfo info = null;
            var bf = new BinaryFormatter { Binder = new KnownTypesBinder() };

            using (MemoryStream ms = new MemoryStream(byteArray))
            {
                // A payload of another type gives null here, and errors from Deserialize propagate
                // to the caller.
                info = bf.Deserialize(ms) as InterestInfo;
            }

            return info;
        }
    }
}
