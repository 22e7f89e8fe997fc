/*
 * Declares two void delegate types, one taking no arguments and one taking a double.
 */
namespace AllaVo
{
    public delegate void SelChangeHandler();
    public delegate void ValChangeEventHandler(double valor);
}
