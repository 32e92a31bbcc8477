/* Stand-in for Elm.dll (the maker's native math library): Utilities, minimum, maximum, sum and average of an array. */
#include "Elm.h"

/* kind: 0 minimum, 1 maximum, 2 sum, 3 average. NaN when there is no value or a value is NaN. */
static double reduce(const double *values, int size, int kind)
{
    if (size < 1)
        return elm_nan();
    double result = values[0];
    for (int i = 0; i < size; i++)
    {
        if (isnan(values[i]))
            return elm_nan();
        if (i == 0)
            continue;
        switch (kind)
        {
        case 0: result = values[i] < result ? values[i] : result; break;
        case 1: result = values[i] > result ? values[i] : result; break;
        default: result += values[i]; break;
        }
    }
    return kind == 3 ? result / size : result;
}

/* "With size": element 0 holds how many values follow; no more than the array holds are read. */
static double reduce_with_size(const double *arrayWithSize, short arrayLength, int kind)
{
    if (arrayLength < 1 || elm_is_invalid(arrayWithSize[0]))
        return elm_nan();
    double size = arrayWithSize[0];
    if (size > arrayLength - 1)
        size = arrayLength - 1;
    return reduce(arrayWithSize + 1, (int)size, kind);
}

ELM_EXPORT double Elm_Utilities_MinFromArray(const double *values, short size) { return reduce(values, size, 0); }
ELM_EXPORT double Elm_Utilities_MaxFromArray(const double *values, short size) { return reduce(values, size, 1); }
ELM_EXPORT double Elm_Utilities_SumFromArray(const double *values, short size) { return reduce(values, size, 2); }
ELM_EXPORT double Elm_Utilities_AverageFromArray(const double *values, short size) { return reduce(values, size, 3); }

ELM_EXPORT double Elm_Utilities_MinFromArrayWithSize(const double *arrayWithSize, short arrayLength)
{
    return reduce_with_size(arrayWithSize, arrayLength, 0);
}

ELM_EXPORT double Elm_Utilities_MaxFromArrayWithSize(const double *arrayWithSize, short arrayLength)
{
    return reduce_with_size(arrayWithSize, arrayLength, 1);
}

ELM_EXPORT double Elm_Utilities_SumFromArrayWithSize(const double *arrayWithSize, short arrayLength)
{
    return reduce_with_size(arrayWithSize, arrayLength, 2);
}

ELM_EXPORT double Elm_Utilities_AverageFromArrayWithSize(const double *arrayWithSize, short arrayLength)
{
    return reduce_with_size(arrayWithSize, arrayLength, 3);
}
