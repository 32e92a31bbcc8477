/*
 * Names telnet negotiation command bytes and the suppress go-ahead option.
 */
namespace PrireRia.Utils
{
    enum Verbs
    {
        WILL = 251,
        WONT = 252,
        DO = 253,
        DONT = 254,
        IAC = 255
    }

    enum Options
    {
        SGA = 3
    }
}
