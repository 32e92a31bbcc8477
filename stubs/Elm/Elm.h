/* Stand-in for Elm.dll (the maker's native math library that Midafen.Lib.Math calls by DllImport): shared declarations. */
#ifndef ELM_STANDIN_H
#define ELM_STANDIN_H

#include <math.h>

#define ELM_EXPORT __attribute__((visibility("default")))

/* A boolean the marshaller reads as a 4-byte BOOL. */
typedef int elm_bool;

/* The library's invalid figure: NaN. */
double elm_nan(void);
int elm_is_invalid(double value);

/* Whether bit 'path' (0 based) is set in a path status / sensor configuration mask. */
int elm_path_ok(short pathStatus, int path);

/* Path masks of a meter with numberOfPaths paths (Product.Usm.Properties). */
short elm_axial_paths(short numberOfPaths);
short elm_swirl_paths(short numberOfPaths);
short elm_half_square_paths(short numberOfPaths);

/* Average of the valid values of vog whose bit is set in mask; NaN when none. */
double elm_mask_average(const double *vog, short numberOfPaths, short mask);

#endif
