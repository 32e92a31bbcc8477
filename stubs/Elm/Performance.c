/* Stand-in for Elm.dll (the maker's native math library): Performance, the interop timing entries (each output is its input plus its position). */
#include "Elm.h"

typedef struct { double p1, p2, p3, p4, p5; } ElmFive;

ELM_EXPORT short Elm_Performance_Test1(double i1, double i2, double i3, double i4, double i5,
                                       double *o1, double *o2, double *o3, double *o4, double *o5)
{
    *o1 = i1 + 1; *o2 = i2 + 2; *o3 = i3 + 3; *o4 = i4 + 4; *o5 = i5 + 5;
    return 0;
}

ELM_EXPORT short Elm_Performance_Test2(const ElmFive *in, double *o1, double *o2, double *o3, double *o4, double *o5)
{
    return Elm_Performance_Test1(in->p1, in->p2, in->p3, in->p4, in->p5, o1, o2, o3, o4, o5);
}

ELM_EXPORT short Elm_Performance_Test3(double i1, double i2, double i3, double i4, double i5, ElmFive *out)
{
    return Elm_Performance_Test1(i1, i2, i3, i4, i5, &out->p1, &out->p2, &out->p3, &out->p4, &out->p5);
}

ELM_EXPORT short Elm_Performance_Test4(const ElmFive *in, ElmFive *out)
{
    return Elm_Performance_Test3(in->p1, in->p2, in->p3, in->p4, in->p5, out);
}
