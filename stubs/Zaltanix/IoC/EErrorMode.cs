// Stand-in for Zaltanix.Core.IoC (the maker's core services): how a failed check is reported.
namespace Zaltanix.Core.IoC
{
    public enum EErrorMode
    {
        /// <summary>A failed check logs an error and the caller goes on.</summary>
        LogErrorOnly
    }
}
