/* Stand-in for Elm.dll (the maker's native math library): Conversion, unit conversions through SI factors. */
#include "Elm.h"

/* Error codes shared by every conversion: None, UnitFrom, UnitTo (Pressure adds UnitAtmosphere). */
enum { ELM_CONV_NONE = 0, ELM_CONV_UNIT_FROM = 1, ELM_CONV_UNIT_TO = 2, ELM_CONV_UNIT_ATMOSPHERE = 3 };

#define ELM_FOOT 0.3048                  /* m */
#define ELM_FOOT3 (ELM_FOOT * ELM_FOOT * ELM_FOOT) /* m3 */
#define ELM_POUND 0.45359237             /* kg */
#define ELM_TON (2000.0 * ELM_POUND)     /* short ton, kg */
#define ELM_BTU 1055.05585262            /* J (international table) */
#define ELM_CALORIE 4.1868               /* J (international table) */
#define ELM_HOUR 3600.0                  /* s */
#define ELM_DAY 86400.0                  /* s */

/* Factors to the first unit of each enum, in the order of the wrapper's Unit enum. */
static const double length_factor[] = { 1.0, ELM_FOOT };
static const double mass_factor[] = { 1.0, 1000.0, ELM_POUND, ELM_TON };
static const double mass_time_factor[] = {
    1.0, 1.0 / ELM_HOUR, 1.0 / ELM_DAY,
    1000.0, 1000.0 / ELM_HOUR, 1000.0 / ELM_DAY,
    ELM_POUND, ELM_POUND / ELM_HOUR, ELM_POUND / ELM_DAY,
    ELM_TON, ELM_TON / ELM_HOUR, ELM_TON / ELM_DAY };
static const double volume_time_factor[] = {
    1.0, 1.0 / ELM_HOUR, 1.0 / ELM_DAY,
    ELM_FOOT3, ELM_FOOT3 / ELM_HOUR, ELM_FOOT3 / ELM_DAY };
static const double pressure_factor[] = { 1.0, 1.0e5, 98066.5, 6894.757293168361, 133.322387415 };
static const double density_factor[] = { 1.0, ELM_POUND / ELM_FOOT3 };
static const double energy_factor[] = { 1.0, ELM_HOUR, ELM_BTU, ELM_CALORIE };
static const double energy_volume_factor[] = { 1.0, ELM_BTU / ELM_FOOT3, ELM_CALORIE };

#define ELM_COUNT(a) ((int)(sizeof(a) / sizeof((a)[0])))

static int unit_ok(int unit, int count)
{
    return unit >= 0 && unit < count;
}

static int convert(const double *factor, int count, double from, int unitFrom, int unitTo, double *to)
{
    *to = elm_nan();
    if (!unit_ok(unitFrom, count))
        return ELM_CONV_UNIT_FROM;
    if (!unit_ok(unitTo, count))
        return ELM_CONV_UNIT_TO;
    *to = from * factor[unitFrom] / factor[unitTo];
    return ELM_CONV_NONE;
}

ELM_EXPORT int Elm_Conversion_Length_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(length_factor, ELM_COUNT(length_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_Mass_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(mass_factor, ELM_COUNT(mass_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_MassTime_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(mass_time_factor, ELM_COUNT(mass_time_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_VolumeTime_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(volume_time_factor, ELM_COUNT(volume_time_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_Density_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(density_factor, ELM_COUNT(density_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_Energy_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(energy_factor, ELM_COUNT(energy_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_EnergyVolume_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(energy_volume_factor, ELM_COUNT(energy_volume_factor), from, unitFrom, unitTo, to);
}

ELM_EXPORT int Elm_Conversion_Pressure_Convert(double from, int unitFrom, int unitTo, double *to)
{
    return convert(pressure_factor, ELM_COUNT(pressure_factor), from, unitFrom, unitTo, to);
}

/* sign -1: absolute to gauge (subtract the atmosphere), +1: gauge to absolute (add it). */
static int convert_with_atmosphere(double from, double atmosphere, int unitFrom, int unitAtmosphere, int unitTo,
                                   double sign, double *to)
{
    int count = ELM_COUNT(pressure_factor);
    *to = elm_nan();
    if (!unit_ok(unitFrom, count))
        return ELM_CONV_UNIT_FROM;
    if (!unit_ok(unitTo, count))
        return ELM_CONV_UNIT_TO;
    if (!unit_ok(unitAtmosphere, count))
        return ELM_CONV_UNIT_ATMOSPHERE;
    *to = (from * pressure_factor[unitFrom] + sign * atmosphere * pressure_factor[unitAtmosphere]) / pressure_factor[unitTo];
    return ELM_CONV_NONE;
}

ELM_EXPORT int Elm_Conversion_Pressure_ConvertAbsToGauge(double from, double atmosphere, int unitFrom, int unitAtmosphere,
                                                         int unitTo, double *to)
{
    return convert_with_atmosphere(from, atmosphere, unitFrom, unitAtmosphere, unitTo, -1.0, to);
}

ELM_EXPORT int Elm_Conversion_Pressure_ConvertGaugeToAbs(double from, double atmosphere, int unitFrom, int unitAtmosphere,
                                                         int unitTo, double *to)
{
    return convert_with_atmosphere(from, atmosphere, unitFrom, unitAtmosphere, unitTo, 1.0, to);
}
