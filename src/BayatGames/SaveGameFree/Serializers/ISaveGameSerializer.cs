/*
 * Writes any T to a stream and reads a T back, using the given Encoding.
 */
using System.IO;
using System.Text;

namespace BayatGames.SaveGameFree.Serializers
{

    public interface ISaveGameSerializer
    {
        void Serialize<T>(T obj, Stream stream, Encoding encoding);

        T Deserialize<T>(Stream stream, Encoding encoding);
    }

}
