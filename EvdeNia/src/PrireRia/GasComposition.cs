/*
 * Holds a gas name together with two parameter items.
 */
using PrireRia.Parm;

namespace PrireRia
{
  public class GasComposition
  {
    public ParmItem GasParmItem { get; set; }

    public ParmItem GasNormParmItem { get; set; }

    public string GasName { get; set; }
  }
}
