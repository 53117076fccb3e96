// Stand-in for the vendor's HASP key API (Aladdin.HASP), which cannot be had here. The key is a
// licence device: this stand-in knows no key, so Login always answers that the key was not found
// and nothing is ever logged in. It holds only the members RALRIRO.HLibrary.CHp calls.
namespace Aladdin.HASP
{
    /// <summary>
    /// Session with a key: Login always fails with HaspNotFound.
    /// </summary>
    public class Hasp
    {
        /// <summary>
        /// Format of the key information asked for by GetSessionInfo.
        /// </summary>
        public const string KeyInfo = "<haspformat format=\"keyinfo\"/>";

        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspFile GetFile(HaspFiles fileId)
        {
            return new HaspFile();
        }

        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }
    }

    /// <summary>
    /// Feature (program number) of a key to log in to.
    /// </summary>
    public class HaspFeature
    {
        public static HaspFeature ProgNumDefault
        {
            get { return new HaspFeature(); }
        }

        public static HaspFeature FromProgNum(int progNum)
        {
            return new HaspFeature();
        }

        public void SetOptions(FeatureOptions add, FeatureOptions remove)
        {
        }
    }

    /// <summary>
    /// File in a key's memory; never logged in here.
    /// </summary>
    public class HaspFile
    {
        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspStatus FileSize(ref int size)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Read(byte[] buffer, int offset, int length)
        {
            return HaspStatus.HaspNotFound;
        }
    }

    /// <summary>
    /// Result of a key operation.
    /// </summary>
    public enum HaspStatus
    {
        StatusOk,
        FeatureNotFound,
        HaspNotFound
    }

    /// <summary>
    /// Options of a feature.
    /// </summary>
    public enum FeatureOptions
    {
        Default
    }

    /// <summary>
    /// Files in a key's memory.
    /// </summary>
    public enum HaspFiles
    {
        Main
    }
}
