/*
 * Port direction of a module, where Input is 0 and Output is 1.
 */
namespace LineLib
{
    public enum ComType
    {
        Input,
        Output
    }
}
