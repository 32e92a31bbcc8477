/* Stand-in for Elm.dll (the maker's native math library): the gas standards, which this stand-in does not compute. */
#include "Elm.h"

/*
 * AGA 3, AGA 8/10, ISO 5167, ISO 6976, GPA 2172 and SGERG-88 are not carried by the stand-in:
 * every call answers with the code that standard's Error enum uses for an input it refuses, so
 * the wrappers throw their MathException (or hand the code back from their NoEx forms) and no
 * figure is made up. The output records are left as they are.
 */
ELM_EXPORT int Elm_Standard_Aga_Aga3Version1992_Calculate(const void *inPar, void *outPar) { return 1; /* StreamDirection */ }
ELM_EXPORT int Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8(const void *inPar, void *outPar) { return 4; /* General */ }
ELM_EXPORT int Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10(const void *inPar, void *outPar) { return 4; /* General */ }
ELM_EXPORT int Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice(const void *inPar, void *outPar) { return 1; /* OrificePlateDiameter */ }
ELM_EXPORT int Elm_Standard_Iso_Iso6976Version1995_Calculate(const void *inPar, void *outPar) { return 1; /* HeatingValueTemperature */ }
ELM_EXPORT int Elm_Standard_Gpa_Gpa2172Version1996_Calculate(const void *inPar, void *outPar) { return 2; /* MolarFractionsTotal */ }
ELM_EXPORT int Elm_Standard_Iso_Sgerg88_Calculate(const void *inPar, void *outPar) { return 11; /* Method */ }
