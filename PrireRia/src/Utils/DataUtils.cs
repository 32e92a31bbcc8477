/*
 * Declares DataUtils, an empty internal class with no members.
 */
using PrireRia.ISS;

namespace PrireRia.Utils
{
    class DataUtils
    {
    }
}
