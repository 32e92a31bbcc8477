using System;
using System.Linq;
using System.Runtime.Serialization;

namespace EvdeNia.MeasConReference
{
	[DataContract]
	public class ReferenceData
	{
		[DataMember]
		public int NumberOfPaths { get; set; }
		
		[DataMember]
		public int NumberOfReferencePoints { get; set; }
		
		[DataMember]
		public bool IsActive { get; set; }

		[DataMember]
		public DateTime StartDateTime { get; set; }

		[DataMember]
		public DateTime StopDateTime { get; set; }

		[DataMember]
		public DateTime ChangeDateTime { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public EnumReferenceSetType ReferenceSetType { get; set; }

		[DataMember]
		public MeterGeometry MeterGeometry { get; set; }

		[DataMember]
		public double SnrMinFactor { get; set; }

		[DataMember]
		public LimitFactors LimitFactors { get; set; }

		[DataMember]
		public LimitThresholds LimitThresholds { get; set; }

		[DataMember]
		public ReferencePoint[] ReferencePoints { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceData"/> class.
		/// </summary>
		public ReferenceData()
		{
			this.NumberOfPaths = 0;
			this.NumberOfReferencePoints = 0;

			this.Clear();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceData"/> class.
		/// </summary>
		/// <param name="numberOfPaths">The number of paths.</param>
		/// <param name="numberOfReferencePoints">The number of reference points.</param>
		public ReferenceData(int numberOfPaths, int numberOfReferencePoints)
		{
			this.NumberOfPaths = numberOfPaths;
			this.NumberOfReferencePoints = numberOfReferencePoints;

			this.Clear();
		}

		/// <summary>
		/// Creates a deep copy of the specified <see cref="ReferenceData"/> structure.
		/// </summary>
		/// <param name="other">An instance of type <see cref="ReferenceData"/> from which to copy the data.</param>
		public ReferenceData(ReferenceData other)
		{
			this.NumberOfPaths = other.NumberOfPaths;
			this.NumberOfReferencePoints = other.NumberOfReferencePoints;

			this.IsActive = other.IsActive;
			this.StartDateTime = new DateTime(other.StartDateTime.Ticks);
			this.StopDateTime = new DateTime(other.StopDateTime.Ticks);
			this.ChangeDateTime = new DateTime(other.ChangeDateTime.Ticks);
			this.Description = other.Description;
			this.ReferenceSetType = other.ReferenceSetType;
			this.MeterGeometry = new MeterGeometry(other.MeterGeometry);
			this.SnrMinFactor = other.SnrMinFactor;
			this.LimitFactors = new LimitFactors(other.LimitFactors);
			this.LimitThresholds = new LimitThresholds(other.LimitThresholds);
			
			this.ReferencePoints = new ReferencePoint[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				this.ReferencePoints[pointIndex] = new ReferencePoint(other.ReferencePoints[pointIndex]);
			}
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			this.IsActive = false;
			this.StartDateTime = DateTime.MinValue;
			this.StopDateTime = DateTime.MinValue;
			this.ChangeDateTime = DateTime.MinValue;
			this.Description = string.Empty;
			this.ReferenceSetType = EnumReferenceSetType.PerSubTest;
			this.MeterGeometry = new MeterGeometry(this.NumberOfPaths);
			this.SnrMinFactor = 0.0;
			this.LimitFactors = new LimitFactors();
			this.LimitThresholds = new LimitThresholds();
			
			this.ReferencePoints = new ReferencePoint[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				this.ReferencePoints[pointIndex] = new ReferencePoint(this.NumberOfPaths);
			}
		}

		/// <summary>
		/// Gets the Vog values of all reference points.
		/// </summary>
		/// <returns>An array of Vog values of all reference points.</returns>
		public double[] GetVog()
		{
			double[] vog = new double[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				vog[pointIndex] = this.ReferencePoints[pointIndex].Vog;
			}

			return vog;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for Vos against VosAga limits 10.
		/// </summary>
		/// <returns>An array of values and limits for Vos against VosAga limits 10.</returns>
		public Reference[] GetVosAgainstVosAga10()
		{
			Reference[] vosAgainstVosAga10 = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				vosAgainstVosAga10[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].VosAgainstVosAga10.Value, this.ReferencePoints[pointIndex].VosAgainstVosAga10.LowHighValues);
			}

			return vosAgainstVosAga10;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for average performance.
		/// </summary>
		/// <returns>An array of values and limits for average performance.</returns>
		public Reference[] GetPerformanceAverage()
		{
			Reference[] averagePerformance = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				averagePerformance[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].PerformanceAverage.Value, this.ReferencePoints[pointIndex].PerformanceAverage.LowHighValues);
			}

			return averagePerformance;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for flow profile factor axial/swirl.
		/// </summary>
		/// <returns>An array of values and limits for flow profile factor axial/swirl.</returns>
		public Reference[] GetFlowProfileFactorAxialSwirl()
		{
			Reference[] flowProfileFactorAxialSwirl = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				flowProfileFactorAxialSwirl[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].FlowProfileFactorAxialSwirl.Value, this.ReferencePoints[pointIndex].FlowProfileFactorAxialSwirl.LowHighValues);
			}

			return flowProfileFactorAxialSwirl;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for flow profile factor outer/center.
		/// </summary>
		/// <returns>An array of values and limits for flow profile factor outer/center.</returns>
		public Reference[] GetFlowProfileFactorOuterCenter()
		{
			Reference[] flowProfileFactorOuterCenter = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				flowProfileFactorOuterCenter[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].FlowProfileFactorOuterCenter.Value, this.ReferencePoints[pointIndex].FlowProfileFactorOuterCenter.LowHighValues);
			}

			return flowProfileFactorOuterCenter;
		}
		
		/// <summary>
		/// Gets the values and limits of all reference points for flow profile factor swirl/outer.
		/// </summary>
		/// <returns>An array of values and limits for flow profile factor swirl/outer.</returns>
		public Reference[] GetFlowProfileFactorSwirlOuter()
		{
			Reference[] flowProfileFactorSwirlOuter = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				flowProfileFactorSwirlOuter[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].FlowProfileFactorSwirlOuter.Value, this.ReferencePoints[pointIndex].FlowProfileFactorSwirlOuter.LowHighValues);
			}

			return flowProfileFactorSwirlOuter;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for flow profile factor center/swirl.
		/// </summary>
		/// <returns>An array of values and limits for flow profile factor center/swirl.</returns>
		public Reference[] GetFlowProfileFactorCenterSwirl()
		{
			Reference[] flowProfileFactorCenterSwirl = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				flowProfileFactorCenterSwirl[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].FlowProfileFactorCenterSwirl.Value, this.ReferencePoints[pointIndex].FlowProfileFactorCenterSwirl.LowHighValues);
			}

			return flowProfileFactorCenterSwirl;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for asymmetry factor axial.
		/// </summary>
		/// <returns>An array of values and limits for asymmetry factor axial.</returns>
		public Reference[] GetAsymmetryFactorAxial()
		{
			Reference[] asymmetryFactorAxial = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				asymmetryFactorAxial[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AsymmetryFactorAxial.Value, this.ReferencePoints[pointIndex].AsymmetryFactorAxial.LowHighValues);
			}

			return asymmetryFactorAxial;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for asymmetry factor right/left.
		/// </summary>
		/// <returns>An array of values and limits for asymmetry factor right/left.</returns>
		public Reference[] GetAsymmetryFactorRightLeft()
		{
			Reference[] asymmetryFactorRightLeft = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				asymmetryFactorRightLeft[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AsymmetryFactorRightLeft.Value, this.ReferencePoints[pointIndex].AsymmetryFactorRightLeft.LowHighValues);
			}

			return asymmetryFactorRightLeft;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for asymmetry factor top/bottom.
		/// </summary>
		/// <returns>An array of values and limits for asymmetry factor top/bottom.</returns>
		public Reference[] GetAsymmetryFactorTopBottom()
		{
			Reference[] asymmetryFactorTopBottom = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				asymmetryFactorTopBottom[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AsymmetryFactorTopBottom.Value, this.ReferencePoints[pointIndex].AsymmetryFactorTopBottom.LowHighValues);
			}

			return asymmetryFactorTopBottom;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for swirl angle one pair.
		/// </summary>
		/// <returns>An array of values and limits for swirl angle one pair.</returns>
		public Reference[] GetSwirlAngleOnePair()
		{
			Reference[] swirlAngleOnePair = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				swirlAngleOnePair[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].SwirlAngleOnePair.Value, this.ReferencePoints[pointIndex].SwirlAngleOnePair.LowHighValues);
			}

			return swirlAngleOnePair;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for swirl angle two pairs.
		/// </summary>
		/// <returns>An array of values and limits for swirl angle two pairs.</returns>
		public Reference[] GetSwirlAngleTwoPairs()
		{
			Reference[] swirlAngleTwoPairs = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				swirlAngleTwoPairs[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].SwirlAngleTwoPairs.Value, this.ReferencePoints[pointIndex].SwirlAngleTwoPairs.LowHighValues);
			}

			return swirlAngleTwoPairs;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Aa.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Aa.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsAa()
		{
			Reference[] agcLevelRatioAxialPathsAa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsAa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAa.LowHighValues);
			}

			return agcLevelRatioAxialPathsAa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Ab.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Ab.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsAb()
		{
			Reference[] agcLevelRatioAxialPathsAb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsAb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAb.LowHighValues);
			}

			return agcLevelRatioAxialPathsAb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Ac.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Ac.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsAc()
		{
			Reference[] agcLevelRatioAxialPathsAc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsAc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsAc.LowHighValues);
			}

			return agcLevelRatioAxialPathsAc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Ba.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Ba.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsBa()
		{
			Reference[] agcLevelRatioAxialPathsBa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsBa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBa.LowHighValues);
			}

			return agcLevelRatioAxialPathsBa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Bb.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Bb.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsBb()
		{
			Reference[] agcLevelRatioAxialPathsBb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsBb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBb.LowHighValues);
			}

			return agcLevelRatioAxialPathsBb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio axial path Bc.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio axial path Bc.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsBc()
		{
			Reference[] agcLevelRatioAxialPathsBc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioAxialPathsBc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioAxialPathsBc.LowHighValues);
			}

			return agcLevelRatioAxialPathsBc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Aa.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Aa.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAa()
		{
			Reference[] agcLevelRatioSwirlPathsAa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAa.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Ab.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Ab.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAb()
		{
			Reference[] agcLevelRatioSwirlPathsAb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAb.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Ac.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Ac.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAc()
		{
			Reference[] agcLevelRatioSwirlPathsAc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAc.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Ad.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Ad.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAd()
		{
			Reference[] agcLevelRatioSwirlPathsAd = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAd[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAd.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAd.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAd;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Ae.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Ae.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAe()
		{
			Reference[] agcLevelRatioSwirlPathsAe = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAe[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAe.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAe.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAe;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Af.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Af.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsAf()
		{
			Reference[] agcLevelRatioSwirlPathsAf = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsAf[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAf.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsAf.LowHighValues);
			}

			return agcLevelRatioSwirlPathsAf;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Ba.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Ba.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBa()
		{
			Reference[] agcLevelRatioSwirlPathsBa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBa.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Bb.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Bb.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBb()
		{
			Reference[] agcLevelRatioSwirlPathsBb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBb.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Bc.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Bc.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBc()
		{
			Reference[] agcLevelRatioSwirlPathsBc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBc.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Bd.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Bd.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBd()
		{
			Reference[] agcLevelRatioSwirlPathsBd = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBd[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBd.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBd.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBd;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Be.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Be.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBe()
		{
			Reference[] agcLevelRatioSwirlPathsBe = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBe[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBe.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBe.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBe;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio swirl path Bf.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio swirl path Bf.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsBf()
		{
			Reference[] agcLevelRatioSwirlPathsBf = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioSwirlPathsBf[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBf.Value, this.ReferencePoints[pointIndex].AgcLevelRatioSwirlPathsBf.LowHighValues);
			}

			return agcLevelRatioSwirlPathsBf;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Aa.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Aa.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAa()
		{
			Reference[] agcLevelRatioDirectPathsAa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAa.LowHighValues);
			}

			return agcLevelRatioDirectPathsAa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Ab.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Ab.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAb()
		{
			Reference[] agcLevelRatioDirectPathsAb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAb.LowHighValues);
			}

			return agcLevelRatioDirectPathsAb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Ac.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Ac.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAc()
		{
			Reference[] agcLevelRatioDirectPathsAc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAc.LowHighValues);
			}

			return agcLevelRatioDirectPathsAc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Ad.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Ad.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAd()
		{
			Reference[] agcLevelRatioDirectPathsAd = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAd[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAd.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAd.LowHighValues);
			}

			return agcLevelRatioDirectPathsAd;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Ae.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Ae.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAe()
		{
			Reference[] agcLevelRatioDirectPathsAe = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAe[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAe.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAe.LowHighValues);
			}

			return agcLevelRatioDirectPathsAe;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Af.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Af.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsAf()
		{
			Reference[] agcLevelRatioDirectPathsAf = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsAf[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAf.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsAf.LowHighValues);
			}

			return agcLevelRatioDirectPathsAf;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Ba.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Ba.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBa()
		{
			Reference[] agcLevelRatioDirectPathsBa = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBa[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBa.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBa.LowHighValues);
			}

			return agcLevelRatioDirectPathsBa;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Bb.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Bb.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBb()
		{
			Reference[] agcLevelRatioDirectPathsBb = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBb[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBb.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBb.LowHighValues);
			}

			return agcLevelRatioDirectPathsBb;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Bc.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Bc.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBc()
		{
			Reference[] agcLevelRatioDirectPathsBc = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBc[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBc.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBc.LowHighValues);
			}

			return agcLevelRatioDirectPathsBc;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Bd.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Bd.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBd()
		{
			Reference[] agcLevelRatioDirectPathsBd = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBd[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBd.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBd.LowHighValues);
			}

			return agcLevelRatioDirectPathsBd;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Be.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Be.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBe()
		{
			Reference[] agcLevelRatioDirectPathsBe = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBe[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBe.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBe.LowHighValues);
			}

			return agcLevelRatioDirectPathsBe;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level ratio direct path Bf.
		/// </summary>
		/// <returns>An array of values and limits for AGC level ratio direct path Bf.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsBf()
		{
			Reference[] agcLevelRatioDirectPathsBf = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelRatioDirectPathsBf[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBf.Value, this.ReferencePoints[pointIndex].AgcLevelRatioDirectPathsBf.LowHighValues);
			}

			return agcLevelRatioDirectPathsBf;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for Vos Deviation of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for Vos Deviation of a specific path.</returns>
		public Reference[] GetVosDeviation(int pathIndex)
		{
			Reference[] vosDeviation = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				vosDeviation[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].VosDeviation[pathIndex].Value, this.ReferencePoints[pointIndex].VosDeviation[pathIndex].LowHighValues);
			}

			return vosDeviation;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for Vog Ratio of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for Vog Ratio of a specific path.</returns>
		public Reference[] GetVogRatio(int pathIndex)
		{
			Reference[] vogRatio = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				vogRatio[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].VogRatio[pathIndex].Value, this.ReferencePoints[pointIndex].VogRatio[pathIndex].LowHighValues);
			}

			return vogRatio;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for performance of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for performance of a specific path.</returns>
		public Reference[] GetPerformance(int pathIndex)
		{
			Reference[] performance = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				performance[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].Performance[pathIndex].Value, this.ReferencePoints[pointIndex].Performance[pathIndex].LowHighValues);
			}

			return performance;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for turbulence of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for turbulence of a specific path.</returns>
		public Reference[] GetTurbulence(int pathIndex)
		{
			Reference[] turbulence = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				turbulence[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].Turbulence[pathIndex].Value, this.ReferencePoints[pointIndex].Turbulence[pathIndex].LowHighValues);
			}

			return turbulence;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for relative timing difference of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for relative timing difference of a specific path.</returns>
		public Reference[] GetRelativeTimingDifference(int pathIndex)
		{
			Reference[] relativeTimingDifference = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				relativeTimingDifference[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].RelativeTimingDifference[pathIndex].Value, this.ReferencePoints[pointIndex].RelativeTimingDifference[pathIndex].LowHighValues);
			}

			return relativeTimingDifference;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level A of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for AGC level A of a specific path.</returns>
		public Reference[] GetAgcLevelA(int pathIndex)
		{
			Reference[] agcLevelA = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelA[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelA[pathIndex].Value, this.ReferencePoints[pointIndex].AgcLevelA[pathIndex].LowHighValues);
			}

			return agcLevelA;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level B of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for AGC level B of a specific path.</returns>
		public Reference[] GetAgcLevelB(int pathIndex)
		{
			Reference[] agcLevelB = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelB[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelB[pathIndex].Value, this.ReferencePoints[pointIndex].AgcLevelB[pathIndex].LowHighValues);
			}

			return agcLevelB;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for signal/noise ratio A of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for signal/noise ratio A of a specific path.</returns>
		public Reference[] GetSignalNoiseRatioA(int pathIndex)
		{
			Reference[] signalNoiseRatioA = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				signalNoiseRatioA[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].SignalNoiseRatioA[pathIndex].Value, this.ReferencePoints[pointIndex].SignalNoiseRatioA[pathIndex].LowHighValues);
			}

			return signalNoiseRatioA;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for signal/noise ratio B of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for signal/noise ratio B of a specific path.</returns>
		public Reference[] GetSignalNoiseRatioB(int pathIndex)
		{
			Reference[] signalNoiseRatioB = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				signalNoiseRatioB[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].SignalNoiseRatioB[pathIndex].Value, this.ReferencePoints[pointIndex].SignalNoiseRatioB[pathIndex].LowHighValues);
			}

			return signalNoiseRatioB;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for AGC level mismatch of a specific path based on the given pathIndex.
		/// </summary>
		/// <param name="pathIndex">The index of the path.</param>
		/// <returns>An array of values and limits for AGC level mismatch of a specific path.</returns>
		public Reference[] GetAgcLevelMismatch(int pathIndex)
		{
			Reference[] agcLevelMismatch = new Reference[this.NumberOfReferencePoints];
			for (int pointIndex = 0; pointIndex < this.NumberOfReferencePoints; pointIndex++)
			{
				agcLevelMismatch[pointIndex] = new Reference(this.ReferencePoints[pointIndex].Vog, this.ReferencePoints[pointIndex].AgcLevelMismatch[pathIndex].Value, this.ReferencePoints[pointIndex].AgcLevelMismatch[pathIndex].LowHighValues);
			}

			return agcLevelMismatch;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific flow profile factor based on the given flow profile factor.
		/// </summary>
		/// <param name="flowProfileFactorType">Type of the flow profile factor.</param>
		/// <returns>An array of values and limits for a specific flow profile factor.</returns>
		public Reference[] GetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType)
		{
			switch (flowProfileFactorType)
			{
				case EnumFlowProfileFactorType.AxialSwirl:
					return this.GetFlowProfileFactorAxialSwirl();
				case EnumFlowProfileFactorType.OuterCenter:
					return this.GetFlowProfileFactorOuterCenter();
				case EnumFlowProfileFactorType.SwirlOuter:
					return this.GetFlowProfileFactorSwirlOuter();
				case EnumFlowProfileFactorType.CenterSwirl:
					return this.GetFlowProfileFactorCenterSwirl();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific asymmetry factor based on the given asymmetry factor type.
		/// </summary>
		/// <param name="asymmetryFactorType">Type of the asymmetry factor.</param>
		/// <returns>An array of values and limits for a specific asymmetry factor.</returns>
		public Reference[] GetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType)
		{
			switch (asymmetryFactorType)
			{
				case EnumAsymmetryFactorType.Axial:
					return this.GetAsymmetryFactorAxial();
				case EnumAsymmetryFactorType.RightLeft:
					return this.GetAsymmetryFactorRightLeft();
				case EnumAsymmetryFactorType.TopBottom:
					return this.GetAsymmetryFactorTopBottom();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific swirl angle based on the given swirl angle type.
		/// </summary>
		/// <param name="swirlAngleType">Type of the swirl angle.</param>
		/// <returns>An array of values and limits for a specific swirl angle.</returns>
		public Reference[] GetSwirlAngle(EnumSwirlAngleType swirlAngleType)
		{
			switch (swirlAngleType)
			{
				case EnumSwirlAngleType.OnePair:
					return this.GetSwirlAngleOnePair();
				case EnumSwirlAngleType.TwoPairs:
					return this.GetSwirlAngleTwoPairs();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific axial AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the axial AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific axial AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsA(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioAxialPathsAa();
				case 1:
					return this.GetAgcLevelRatioAxialPathsAb();
				case 2:
					return this.GetAgcLevelRatioAxialPathsAc();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific axial AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the axial AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific axial AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioAxialPathsB(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioAxialPathsBa();
				case 1:
					return this.GetAgcLevelRatioAxialPathsBb();
				case 2:
					return this.GetAgcLevelRatioAxialPathsBc();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific swirl AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the swirl AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific swirl AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsA(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioSwirlPathsAa();
				case 1:
					return this.GetAgcLevelRatioSwirlPathsAb();
				case 2:
					return this.GetAgcLevelRatioSwirlPathsAc();
				case 3:
					return this.GetAgcLevelRatioSwirlPathsAd();
				case 4:
					return this.GetAgcLevelRatioSwirlPathsAe();
				case 5:
					return this.GetAgcLevelRatioSwirlPathsAf();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific swirl AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the swirl AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific swirl AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioSwirlPathsB(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioSwirlPathsBa();
				case 1:
					return this.GetAgcLevelRatioSwirlPathsBb();
				case 2:
					return this.GetAgcLevelRatioSwirlPathsBc();
				case 3:
					return this.GetAgcLevelRatioSwirlPathsBd();
				case 4:
					return this.GetAgcLevelRatioSwirlPathsBe();
				case 5:
					return this.GetAgcLevelRatioSwirlPathsBf();
			}

			return null;
		}

		/// <summary>
		/// Gets the values and limits of all reference points for a specific direct AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the direct AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific direct AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsA(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioDirectPathsAa();
				case 1:
					return this.GetAgcLevelRatioDirectPathsAb();
				case 2:
					return this.GetAgcLevelRatioDirectPathsAc();
				case 3:
					return this.GetAgcLevelRatioDirectPathsAd();
				case 4:
					return this.GetAgcLevelRatioDirectPathsAe();
				case 5:
					return this.GetAgcLevelRatioDirectPathsAf();
			}

			return null;
		}
		
		/// <summary>
		/// Gets the values and limits of all reference points for a specific direct AGC level ratio path based on the given index.
		/// </summary>
		/// <param name="index">The index of the direct AGC level ratio path.</param>
		/// <returns>An array of values and limits for a specific direct AGC level ratio path.</returns>
		public Reference[] GetAgcLevelRatioDirectPathsB(int index)
		{
			switch (index)
			{
				case 0:
					return this.GetAgcLevelRatioDirectPathsBa();
				case 1:
					return this.GetAgcLevelRatioDirectPathsBb();
				case 2:
					return this.GetAgcLevelRatioDirectPathsBc();
				case 3:
					return this.GetAgcLevelRatioDirectPathsBd();
				case 4:
					return this.GetAgcLevelRatioDirectPathsBe();
				case 5:
					return this.GetAgcLevelRatioDirectPathsBf();
			}

			return null;
		}

		/// <summary>
		/// Converts an array of <see cref="Reference"/> structures into an array of <see cref="Double"/> values with only the nominal value of each <see cref="Reference"/> structure.
		/// </summary>
		/// <param name="references">The references.</param>
		/// <returns>An array of <see cref="Double"/> values containing the nominal value of each <see cref="Reference"/> structure within the given array.</returns>
		public static double[] GetValues(Reference[] references)
		{
			double[] values = new double[references.Length];
			for (int index = 0; index < references.Length; index++)
			{
				values[index] = references[index].Value;
			}

			return values;
		}
	}
}
