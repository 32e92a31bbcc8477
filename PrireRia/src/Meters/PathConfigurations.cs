/*
 * The path layout of one meter type: the meter type with its display name and the list of paths.
 * The Get... methods return the positions (indexes into Paths) of the paths of a type and/or
 * direction, in path order; GetPathTypeString gives the localized name of a path type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Midafen.Languages;

namespace PrireRia.Meters
{
    [Serializable]
    public class PathConfigurations
    {
        public PathConfigurations()
        {
            Paths = new List<PathConfiguration>();
        }

        public eMeterType MeterType { get; set; }

        public string MeterTypeName { get; set; }

        public List<PathConfiguration> Paths { get; set; }

        #region Path queries

        public int[] GetAllPaths()
        {
            return Enumerable.Range(0, Paths.Count).ToArray();
        }

        public int[] GetPathsByType(ePathType pathType)
        {
            return Enumerable.Range(0, Paths.Count).Where(i => Paths[i].PathType == pathType).ToArray();
        }

        public int[] GetPathsByTypeAndDirection(ePathType pathType, ePathDirection direction)
        {
            return Enumerable.Range(0, Paths.Count).Where(i => Paths[i].PathType == pathType && Paths[i].PathDirection == direction).ToArray();
        }

        public int[] GetAxialPaths()
        {
            return GetPathsByType(ePathType.Axial);
        }

        public int[] GetSwirlPaths()
        {
            return GetPathsByType(ePathType.Swirl);
        }

        public int[] GetHalfSquarePaths()
        {
            return GetPathsByType(ePathType.HalfSquare);
        }

        /// <summary>Type of the path at a position.</summary>
        public ePathType GetPathType(int position)
        {
            return Paths[position].PathType;
        }

        public List<string> GetPathLabels()
        {
            return Paths.Select(p => p.PathLabel).ToList();
        }

        #endregion Path queries

        #region Names

        /// <summary>Name of a path type as used in test and text names (Axial, Swirl, HalfSquare, Direct, Custom ...).</summary>
        public static string GetLabelPathTypeString(ePathType pathType)
        {
            return pathType.ToString();
        }

        /// <summary>The localized name of a path type (the text stored under its name in the language file).</summary>
        public static string GetPathTypeString(ePathType pathType, LanguageManager language)
        {
            string name = GetLabelPathTypeString(pathType);
            return language == null ? name : language.GetText(name);
        }

        #endregion Names

        public override string ToString()
        {
            return MeterTypeName;
        }
    }
}
