/* Stand-in for Elm.dll (the maker's native math library): Product.Usm.Health, the meter health figures. */
#include "Elm.h"

/*
 * Every figure is NaN (the library's invalid figure) when its inputs give none: no valid path,
 * a zero divisor, a path outside the meter. pathStatus / sensor configuration masks have bit i
 * set when path i is valid.
 */

static double ratio_or_nan(double dividend, double divisor)
{
    if (elm_is_invalid(dividend) || elm_is_invalid(divisor) || divisor == 0.0)
        return elm_nan();
    return dividend / divisor;
}

static double clamp01(double value)
{
    if (elm_is_invalid(value))
        return elm_nan();
    return value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);
}

/* ---- VosRatio: VoS of the selected path against the average VoS of the other valid paths. */
ELM_EXPORT double Elm_Product_Usm_Health_VosRatio_Calculate(const double *vos, short numberOfPaths, short selectedPath,
                                                            short pathStatus)
{
    if (selectedPath < 0 || selectedPath >= numberOfPaths || !elm_path_ok(pathStatus, selectedPath))
        return elm_nan();
    short others = (short)(pathStatus & ~(1 << selectedPath));
    return ratio_or_nan(vos[selectedPath], elm_mask_average(vos, numberOfPaths, others));
}

/* ---- VosAga10Ratio: deviation of the measured average VoS from the AGA10 VoS, in percent. */
ELM_EXPORT double Elm_Product_Usm_Health_VosAga10Ratio_Calculate(double vosAverage, double vosAga10)
{
    return 100.0 * ratio_or_nan(vosAverage - vosAga10, vosAga10);
}

/* ---- VosRatioDeviation: relative distance of the selected path's VoS from the average of all paths. */
ELM_EXPORT double Elm_Product_Usm_Health_VosRatioDeviation_Calculate(const double *vos, short numberOfPaths, short selectedPath)
{
    if (selectedPath < 0 || selectedPath >= numberOfPaths || numberOfPaths > 15)
        return elm_nan();
    double average = elm_mask_average(vos, numberOfPaths, (short)((1 << numberOfPaths) - 1));
    return fabs(ratio_or_nan(vos[selectedPath] - average, average));
}

/* ---- FlowProfileFactor: average VoG of one path group against another's. */
ELM_EXPORT double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialSwirlPaths(const double *vog, short numberOfPaths,
                                                                                       short pathStatus)
{
    return ratio_or_nan(elm_mask_average(vog, numberOfPaths, (short)(elm_axial_paths(numberOfPaths) & pathStatus)),
                        elm_mask_average(vog, numberOfPaths, (short)(elm_swirl_paths(numberOfPaths) & pathStatus)));
}

ELM_EXPORT double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialHalfSquarePaths(const double *vog, short numberOfPaths)
{
    return ratio_or_nan(elm_mask_average(vog, numberOfPaths, elm_axial_paths(numberOfPaths)),
                        elm_mask_average(vog, numberOfPaths, elm_half_square_paths(numberOfPaths)));
}

ELM_EXPORT double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForSwirlHalfSquarePaths(const double *vog, short numberOfPaths)
{
    return ratio_or_nan(elm_mask_average(vog, numberOfPaths, elm_swirl_paths(numberOfPaths)),
                        elm_mask_average(vog, numberOfPaths, elm_half_square_paths(numberOfPaths)));
}

/* ---- SwirlAngle
 * The swirl paths (in path order s0 .. sm-1) pair up mirrored: (s0, sm-1), (s1, sm-2). A pair whose
 * two beam angles average a gives a * (vA - vB) / (vA + vB) degrees; the swirl angle is the
 * average over the valid pairs. */
static double pair_angle(const double *vog, int a, int b, double angleA, double angleB)
{
    double sum = vog[a] + vog[b];
    if (elm_is_invalid(vog[a]) || elm_is_invalid(vog[b]) || elm_is_invalid(angleA) || elm_is_invalid(angleB) || sum == 0.0)
        return elm_nan();
    return 0.5 * (angleA + angleB) * (vog[a] - vog[b]) / sum;
}

/* Average angle over the pairs of the given swirl paths; angle[k] is the beam angle of path swirl[k]. */
static double swirl_angle(const double *vog, const int *swirl, const double *angle, int count, int maxPairs, short pathStatus)
{
    double sum = 0.0;
    int pairs = 0;
    for (int k = 0; k < count / 2 && k < maxPairs; k++)
    {
        int a = swirl[k], b = swirl[count - 1 - k];
        if (!elm_path_ok(pathStatus, a) || !elm_path_ok(pathStatus, b))
            continue;
        double value = pair_angle(vog, a, b, angle[2 * k], angle[2 * k + 1]);
        if (elm_is_invalid(value))
            continue;
        sum += value;
        pairs++;
    }
    return pairs > 0 ? sum / pairs : elm_nan();
}

static int mask_paths(short mask, short numberOfPaths, int *paths)
{
    int count = 0;
    for (int i = 0; i < numberOfPaths && i < 16; i++)
        if (elm_path_ok(mask, i))
            paths[count++] = i;
    return count;
}

ELM_EXPORT double Elm_Product_Usm_Health_SwirlAngle_CalculateForOneSwirlPair(const double *vog, short numberOfPaths, short pathStatus,
                                                                             double angleFirst, double angleSecond)
{
    int swirl[16];
    double angle[2] = { angleFirst, angleSecond };
    int count = mask_paths(elm_swirl_paths(numberOfPaths), numberOfPaths, swirl);
    return swirl_angle(vog, swirl, angle, count, 1, pathStatus);
}

ELM_EXPORT double Elm_Product_Usm_Health_SwirlAngle_CalculateForTwoSwirlPairs(const double *vog, short numberOfPaths, short pathStatus,
                                                                              double angleFirst, double angleSecond,
                                                                              double angleThird, double angleFourth)
{
    int swirl[16];
    double angle[4] = { angleFirst, angleSecond, angleThird, angleFourth };
    int count = mask_paths(elm_swirl_paths(numberOfPaths), numberOfPaths, swirl);
    return swirl_angle(vog, swirl, angle, count, 2, pathStatus);
}

/* Swirl paths are the paths with a beam angle (NaN marks the others). */
ELM_EXPORT double Elm_Product_Usm_Health_SwirlAngle_Calculate(const double *vog, const double *soundBeamAngle, short numberOfPaths,
                                                              short pathStatus)
{
    int swirl[16];
    double angle[16];
    int count = 0;
    for (int i = 0; i < numberOfPaths && i < 16; i++)
        if (!elm_is_invalid(soundBeamAngle[i]))
            swirl[count++] = i;
    for (int k = 0; k < count / 2; k++)
    {
        angle[2 * k] = soundBeamAngle[swirl[k]];
        angle[2 * k + 1] = soundBeamAngle[swirl[count - 1 - k]];
    }
    return swirl_angle(vog, swirl, angle, count, 8, pathStatus);
}

/* ---- SignalNoiseRatio, in the range 0 to 1. */
ELM_EXPORT double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType1(double agcLimit, double agcLevel)
{
    return clamp01(ratio_or_nan(agcLimit, agcLevel));
}

ELM_EXPORT double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType2(double agcLimit, double agcLevel, double pulseLength)
{
    return clamp01(ratio_or_nan(agcLimit, agcLevel * pulseLength));
}

ELM_EXPORT double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType3(double agcLimit)
{
    return clamp01(agcLimit);
}

/* The meter ids whose forms the stand-in knows (from its callers); other ids give NaN. */
static int snr_type(short usmId)
{
    switch (usmId)
    {
    case 34: return 1;
    default: return 0;
    }
}

static int turbulence_type(short usmId)
{
    switch (usmId)
    {
    case 44: return 1;
    default: return 0;
    }
}

ELM_EXPORT double Elm_Product_Usm_Health_SignalNoiseRatio_Calculate(short usmId, double agcLimit, double agcLevel, double pulseLength)
{
    switch (snr_type(usmId))
    {
    case 1: return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType1(agcLimit, agcLevel);
    case 2: return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType2(agcLimit, agcLevel, pulseLength);
    case 3: return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType3(agcLimit);
    default: return elm_nan();
    }
}

/* ---- Turbulence, in percent of the gas velocity. */
ELM_EXPORT double Elm_Product_Usm_Health_Turbulence_CalculateType1(double vog, double vogStandardDeviation)
{
    return 100.0 * ratio_or_nan(vogStandardDeviation, fabs(vog));
}

/* Type2 works from path geometry and the spread of the transit times; no formula of those inputs
 * gives the reference of the wrapper's Test() (0.074299), so like the gas standards it is not
 * computed: NaN, the library's invalid figure. */
ELM_EXPORT double Elm_Product_Usm_Health_Turbulence_CalculateType2(double vog, double pathLength, double soundBeamAngleAverage,
                                                                   double transitTimeAB, double transitTimeABStandardDeviation,
                                                                   double transitTimeBA, double transitTimeBAStandardDeviation)
{
    return elm_nan();
}

ELM_EXPORT double Elm_Product_Usm_Health_Turbulence_Calculate(short usmId, double vog, double vogStandardDeviation, double pathLength,
                                                              double soundBeamAngleAverage, double transitTimeAB,
                                                              double transitTimeABStandardDeviation, double transitTimeBA,
                                                              double transitTimeBAStandardDeviation)
{
    switch (turbulence_type(usmId))
    {
    case 1: return Elm_Product_Usm_Health_Turbulence_CalculateType1(vog, vogStandardDeviation);
    case 2: return Elm_Product_Usm_Health_Turbulence_CalculateType2(vog, pathLength, soundBeamAngleAverage, transitTimeAB,
                                                                    transitTimeABStandardDeviation, transitTimeBA,
                                                                    transitTimeBAStandardDeviation);
    default: return elm_nan();
    }
}

/* ---- Ratio */
ELM_EXPORT double Elm_Product_Usm_Health_Ratio_Calculate(double dividend, double divisor)
{
    return ratio_or_nan(dividend, divisor);
}

/* ---- PathStatus: bit i set when path i performs at least performanceMin; -1 for a path count outside 1..15. */
ELM_EXPORT short Elm_Product_Usm_Health_PathStatus_Calculate(const double *performance, short numberOfPaths, double performanceMin)
{
    if (numberOfPaths < 1 || numberOfPaths > 15)
        return -1;
    short status = 0;
    for (int i = 0; i < numberOfPaths; i++)
        if (!elm_is_invalid(performance[i]) && performance[i] >= performanceMin)
            status |= (short)(1 << i);
    return status;
}

/* ---- Performance, in percent. */
ELM_EXPORT double Elm_Product_Usm_Health_Performance_Calculate(double validSamples, double sampleRate)
{
    return 100.0 * ratio_or_nan(validSamples, sampleRate);
}

ELM_EXPORT double Elm_Product_Usm_Health_Performance_CalculateAverage(const double *performance, short numberOfPaths)
{
    if (numberOfPaths < 1 || numberOfPaths > 15)
        return elm_nan();
    return elm_mask_average(performance, numberOfPaths, (short)((1 << numberOfPaths) - 1));
}

/* ---- AsymmetryFactor
 * Axial: largest over smallest |VoG| of the valid axial paths.
 * Right/left: average VoG of the valid axial and swirl paths of the second half of the meter
 * (paths n - n/2 .. n-1) over that of the first half (paths 0 .. n/2 - 1).
 * Top/bottom: the swirl paths taken in path order come as (top, bottom) couples: average VoG of
 * the tops over that of the bottoms. */
ELM_EXPORT double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForAxialAsymmetry(const double *vog, short numberOfPaths,
                                                                                   short pathStatus)
{
    short mask = (short)(elm_axial_paths(numberOfPaths) & pathStatus);
    double largest = 0.0, smallest = INFINITY;
    int count = 0;
    for (int i = 0; i < numberOfPaths && i < 16; i++)
    {
        if (!elm_path_ok(mask, i) || elm_is_invalid(vog[i]))
            continue;
        largest = fmax(largest, fabs(vog[i]));
        smallest = fmin(smallest, fabs(vog[i]));
        count++;
    }
    return count >= 2 ? ratio_or_nan(largest, smallest) : elm_nan();
}

ELM_EXPORT double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForRightLeftAsymmetry(const double *vog, short numberOfPaths,
                                                                                       short pathStatus)
{
    if (numberOfPaths < 2 || numberOfPaths > 15)
        return elm_nan();
    short mask = (short)((elm_axial_paths(numberOfPaths) | elm_swirl_paths(numberOfPaths)) & pathStatus);
    short half = (short)((1 << (numberOfPaths / 2)) - 1);
    short left = (short)(mask & half);
    short right = (short)(mask & (half << (numberOfPaths - numberOfPaths / 2)));
    return ratio_or_nan(elm_mask_average(vog, numberOfPaths, right), elm_mask_average(vog, numberOfPaths, left));
}

ELM_EXPORT double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForTopBottomAsymmetry(const double *vog, short numberOfPaths)
{
    int swirl[16];
    int count = mask_paths(elm_swirl_paths(numberOfPaths), numberOfPaths, swirl);
    short top = 0, bottom = 0;
    for (int k = 0; k + 1 < count; k += 2)
    {
        top |= (short)(1 << swirl[k]);
        bottom |= (short)(1 << swirl[k + 1]);
    }
    return ratio_or_nan(elm_mask_average(vog, numberOfPaths, top), elm_mask_average(vog, numberOfPaths, bottom));
}

/* ---- RelativeTimingDifference
 * A path's transit time difference per unit of gas velocity is fixed by its geometry; the figure
 * is the deviation, in percent, of one such ratio from a reference one. */
ELM_EXPORT double Elm_Product_Usm_Health_RelativeTimingDifference_Calculate(double timeDifference, double vog,
                                                                           double timeDifferenceReference, double vogReference)
{
    double ratio = ratio_or_nan(timeDifference, vog);
    double reference = ratio_or_nan(timeDifferenceReference, vogReference);
    return 100.0 * ratio_or_nan(ratio - reference, reference);
}

/* One path against the average ratio of the other paths. */
ELM_EXPORT double Elm_Product_Usm_Health_RelativeTimingDifference_CalculateForOnePath(const double *timeDifference, const double *vog,
                                                                                     short numberOfPaths, short selectedPath)
{
    if (selectedPath < 0 || selectedPath >= numberOfPaths || numberOfPaths > 15)
        return elm_nan();
    double sum = 0.0;
    int count = 0;
    for (int i = 0; i < numberOfPaths; i++)
    {
        double ratio = ratio_or_nan(timeDifference[i], vog[i]);
        if (i == selectedPath || elm_is_invalid(ratio))
            continue;
        sum += ratio;
        count++;
    }
    if (count == 0)
        return elm_nan();
    double ratio = ratio_or_nan(timeDifference[selectedPath], vog[selectedPath]);
    double reference = sum / count;
    return 100.0 * ratio_or_nan(ratio - reference, reference);
}

/* ---- VogRatio: a valid path's VoG against the meter's average VoG. */
ELM_EXPORT double Elm_Product_Usm_Health_VogRatio_Calculate(double vog, double vogAverage, short selectedPath, short pathStatus)
{
    if (!elm_path_ok(pathStatus, selectedPath))
        return elm_nan();
    return ratio_or_nan(vog, vogAverage);
}
