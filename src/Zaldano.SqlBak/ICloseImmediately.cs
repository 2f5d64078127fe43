/*
 * Contract for types that can be closed at once on request.
 */
namespace Zaldano.SqlBak
{
    public interface ICloseImmediately
    {
        void CloseImmediately();
    }
}
