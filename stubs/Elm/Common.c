/* Stand-in for Elm.dll (the maker's native math library): Common, the IEEE 754 special values and their checks. */
#include "Elm.h"

/* Kept in memory so the compiler leaves the divisions to run time. */
static volatile double elm_zero = 0.0;

double elm_nan(void)
{
    return elm_zero / elm_zero;
}

int elm_is_invalid(double value)
{
    return isnan(value) || isinf(value);
}

ELM_EXPORT double Elm_Common_DivideZeroByZero(void) { return elm_zero / elm_zero; }
ELM_EXPORT double Elm_Common_DividePlusOneByZero(void) { return 1.0 / elm_zero; }
ELM_EXPORT double Elm_Common_DivideMinusOneByZero(void) { return -1.0 / elm_zero; }
ELM_EXPORT double Elm_Common_Nan(void) { return NAN; }
ELM_EXPORT double Elm_Common_PosInf(void) { return INFINITY; }
ELM_EXPORT double Elm_Common_NegInf(void) { return -INFINITY; }
ELM_EXPORT elm_bool Elm_Common_IsNan(double value) { return isnan(value) != 0; }
ELM_EXPORT elm_bool Elm_Common_IsPosInf(double value) { return isinf(value) && value > 0; }
ELM_EXPORT elm_bool Elm_Common_IsNegInf(double value) { return isinf(value) && value < 0; }
ELM_EXPORT elm_bool Elm_Common_IsInvalid(double value) { return elm_is_invalid(value); }
