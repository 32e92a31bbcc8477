/* Stand-in for Elm.dll (the maker's native math library): Product.Usm.Properties, path layout masks and the meter record. */
#include <stdlib.h>
#include <string.h>
#include "Elm.h"

/*
 * Paths are numbered 0 .. numberOfPaths-1 from one side of the spool to the other and mirror each
 * other in pairs (i, n-1-i); a mask has bit i set for path i.
 *   4 paths: swirl 1,2 (one swirl pair); axial 0,3.
 *   6 paths: swirl 0,1,4,5; axial 2,3.
 *   8 paths: half-square 0,7; swirl 1,2,5,6 (two swirl pairs); axial 3,4.
 * Any other count up to 15: every path axial.
 */
short elm_axial_paths(short numberOfPaths)
{
    switch (numberOfPaths)
    {
    case 4: return 0x09;
    case 6: return 0x0C;
    case 8: return 0x18;
    default:
        return (numberOfPaths > 0 && numberOfPaths < 16) ? (short)((1 << numberOfPaths) - 1) : 0;
    }
}

short elm_swirl_paths(short numberOfPaths)
{
    switch (numberOfPaths)
    {
    case 4: return 0x06;
    case 6: return 0x33;
    case 8: return 0x66;
    default: return 0;
    }
}

short elm_half_square_paths(short numberOfPaths)
{
    return numberOfPaths == 8 ? 0x81 : 0;
}

int elm_path_ok(short pathStatus, int path)
{
    return path >= 0 && path < 16 && ((unsigned short)pathStatus & (1u << path)) != 0;
}

double elm_mask_average(const double *vog, short numberOfPaths, short mask)
{
    double sum = 0.0;
    int count = 0;
    for (int i = 0; i < numberOfPaths; i++)
    {
        if (elm_path_ok(mask, i) && !elm_is_invalid(vog[i]))
        {
            sum += vog[i];
            count++;
        }
    }
    return count > 0 ? sum / count : elm_nan();
}

ELM_EXPORT short Elm_Product_Usm_Properties_AxialPaths(short numberOfPaths) { return elm_axial_paths(numberOfPaths); }
ELM_EXPORT short Elm_Product_Usm_Properties_SwirlPaths(short numberOfPaths) { return elm_swirl_paths(numberOfPaths); }
ELM_EXPORT short Elm_Product_Usm_Properties_HalfSquarePaths(short numberOfPaths) { return elm_half_square_paths(numberOfPaths); }

/* Layout of Properties.OutputParametersStruct (sequential, string as char*). */
typedef struct
{
    short id;
    char *name;
    short series;
    short numberOfPaths;
    short axialPaths;
    short swirlPaths;
    short halfSquarePaths;
} ElmUsmProperties;

/* The meters this stand-in knows: the one record its callers name (id, name, series, paths). */
static const struct { short id; const char *name; short series; short numberOfPaths; } elm_usm_table[] = {
    { 68, "Q.Sonicmax", 6, 8 },
};

ELM_EXPORT elm_bool Elm_Product_Usm_Properties_PropertiesFromUsmId(short id, ElmUsmProperties *outPar)
{
    memset(outPar, 0, sizeof(*outPar));
    for (size_t i = 0; i < sizeof(elm_usm_table) / sizeof(elm_usm_table[0]); i++)
    {
        if (elm_usm_table[i].id != id)
            continue;
        outPar->id = id;
        /* The marshaller takes the string and frees it, so it is handed over as a heap copy. */
        outPar->name = strdup(elm_usm_table[i].name);
        outPar->series = elm_usm_table[i].series;
        outPar->numberOfPaths = elm_usm_table[i].numberOfPaths;
        outPar->axialPaths = elm_axial_paths(outPar->numberOfPaths);
        outPar->swirlPaths = elm_swirl_paths(outPar->numberOfPaths);
        outPar->halfSquarePaths = elm_half_square_paths(outPar->numberOfPaths);
        return 1;
    }
    return 0;
}
