/*
 * Declares a pair of password-keyed string transforms, Encode and Decode.
 */
namespace BayatGames.SaveGameFree.Encoders
{

    public interface ISaveGameEncoder
    {
        string Encode(string input, string password);

        string Decode(string input, string password);
    }

}
