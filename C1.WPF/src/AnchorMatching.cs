/*
 * Defines value equality for a pair of anchors, one for a fixed element and one for a moveable
 * element, so two pairings compare equal exactly when both of their anchors are equal.
 */
using System;

namespace C1.WPF
{
    /// <summary>
    /// The structure that describes pair of matching of anchors.
    /// </summary>
    public struct AnchorMatching
    {
        /// <summary>
        /// Gets or sets anchor of a fixed element.
        /// </summary>
        public Anchor FixedElementAnchor { get; set; }

        /// <summary>
        /// Gets or sets anchor of a moveable element.
        /// </summary>
        public Anchor MoveableElementAnchor { get; set; }

        /// <summary>
        /// Overridden.
        /// </summary>
        /// <param name="obj">
        /// The object that will be compared with the current object.
        /// </param>
        /// <returns>True if both anchors match, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The argument is unboxed straight to AnchorMatching, so passing null or another type
            // throws instead of returning false.
            var other = (AnchorMatching)obj;
            // Both anchors are compared with ==, and both must be equal for the result to be true.
            return other.FixedElementAnchor == this.FixedElementAnchor && other.MoveableElementAnchor == MoveableElementAnchor;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Both hashes are combined with bitwise OR, so equal pairs always hash alike, and a
            // pair with its anchors swapped gets the same hash.
            return FixedElementAnchor.GetHashCode() | MoveableElementAnchor.GetHashCode();
        }

        /// <summary>
        /// Compares identity of objects.
        /// </summary>
        /// <param name="am1">
        /// The <see cref="AnchorMatching"/> structure to compare.
        /// </param>
        /// <param name="am2">
        /// The <see cref="AnchorMatching"/> structure to compare.
        /// </param>
        /// <returns>
        /// True if comparing objects are identical,
        /// otherwise false.
        /// </returns>
        public static bool operator ==(AnchorMatching am1, AnchorMatching am2)
        {
            // Delegates to Equals, which boxes am2 and then unboxes it again.
            return am1.Equals(am2);
        }

        /// <summary>
        /// Compares different of objects.
        /// </summary>
        /// <param name="am1">
        /// The <see cref="AnchorMatching"/> structure to compare.
        /// </param>
        /// <param name="am2">
        /// The <see cref="AnchorMatching"/> structure to compare.
        /// </param>
        /// <returns>
        /// True if comparing objects are not identity,
        /// otherwise false.
        /// </returns>
        public static bool operator !=(AnchorMatching am1, AnchorMatching am2)
        {
            // Defined as the negation of ==, so the two operators can never disagree.
            return !(am1 == am2);
        }
    }
}
