namespace Sysabex.SharePointColumnProtector.Business
{
}
