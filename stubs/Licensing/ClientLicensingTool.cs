// Stand-in for the maker's licence client, which can't be had here: it always refuses, so the
// product behaves as an unlicensed install.
namespace Sysabex.Utilities.Licensing.ClientLicensing
{
    public static class ClientLicensingTool
    {
        public static bool IsValid(string productName)
        {
            return false;
        }
    }
}
