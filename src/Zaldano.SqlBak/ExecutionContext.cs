/*
 * Names where the code runs: unknown, a service or a client.
 */
namespace Zaldano.SqlBak
{
    public enum ExecutionContext
    {
        Unknown = 0,
        Service = 1,
        Client = 2
    }
}
