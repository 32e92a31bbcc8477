/*
 * Extension helpers for WPF element trees, bindings, reflection and popup-aware geometry, gathered
 * in one static class whose only state is two static fields. The tree walks climb visual parents.
 * Where a walk meets a popup, it crosses to the popup's logical parent or placement target, so
 * that content shown in a popup counts as part of its owner. C1TransformToVisual builds a
 * transform between two visuals from GetTransformChain and ProcessTransformChain, and
 * GetAccumulatedClip and ScrollIntoView use that transform. The binding helpers tag the bindings
 * they create, so later calls can replace those bindings without overwriting values set elsewhere,
 * and the reflection helpers resolve dotted and indexed property paths and classify numeric and
 * enum types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Data;

namespace C1.WPF
{
	public static class Extensions
	{
		/// <summary>
		/// Returns the nearest visual ancestor of type T, never elem itself. The walk stops at the
		/// first ancestor that is not a FrameworkElement, so a T that sits above a plain Visual or
		/// across a popup boundary is not found, and null comes back.
		/// </summary>
		public static T FindParent<T>( this FrameworkElement elem ) where T : FrameworkElement
		{
			if ( elem == null )
				return null;
			var parent = elem;
			while ( VisualTreeHelper.GetParent( parent ) is FrameworkElement )
			{
				parent = VisualTreeHelper.GetParent( parent ) as FrameworkElement;
				if ( parent is T )
					return parent as T;
			}
			return null;
		}

		/// <summary>
		/// Collects the visual ancestors from the nearest parent upward, excluding elem. Like
		/// FindParent, it stops at the first parent that is not a FrameworkElement, and a null elem
		/// gives an empty list.
		/// </summary>
		public static IList<FrameworkElement> GetAllParents( this FrameworkElement elem )
		{
			var list = new List<FrameworkElement>();
			if ( elem == null )
				return list;
			var parent = elem;
			while ( VisualTreeHelper.GetParent( parent ) is FrameworkElement )
			{
				parent = VisualTreeHelper.GetParent( parent ) as FrameworkElement;
				list.Add( parent );
			}
			return list;
		}

		private static HitTestFilterCallback filterCallback;

		/// <summary>
		/// Returns current and its ancestors, nearest first, and crosses popup boundaries. When the
		/// visual tree ends at a root hosted by an open Popup, the walk goes on with the popup's
		/// logical parent, so the chain reaches the tree that owns the popup. A closed popup, or a
		/// root with no popup parent, ends the list, and GetAccumulatedClip treats the last entry
		/// as the topmost element.
		/// </summary>
		internal static List<FrameworkElement> GetParentsPopup( this FrameworkElement current )
		{ 
			var result = new List<FrameworkElement>();
			while (current != null)
			{
				result.Add(current);

				var next = (FrameworkElement)VisualTreeHelper.GetParent((DependencyObject)current);
				if (next != null)
				{
					current = next;
				}
				else
				{
					var popup = current.Parent as Popup;
					if (popup == null || !popup.IsOpen)
						break;
					// The popup itself is not added; the walk resumes at the popup's logical
					// parent, and a null there ends the loop.
					current = (FrameworkElement)((FrameworkElement)popup).Parent;
				}
			}

			return result;
		}

		/// <summary>
		/// Climbs logical parents (Parent), not visual ones, and returns the highest
		/// FrameworkElement reached, or elem itself when it has no FrameworkElement parent.
		/// </summary>
		internal static FrameworkElement GetRoot(this FrameworkElement elem)
		{
			FrameworkElement next = elem;
			while (next.Parent is FrameworkElement)
				next = (FrameworkElement)next.Parent;

			return next;
		}

		/// <summary>
		/// Detaches elem through the API of whichever container owns it. Nothing happens when elem
		/// has no visual parent, and a parent of any other type raises ArgumentException.
		/// </summary>
		internal static void RemoveFromParent( this FrameworkElement elem )
		{
			var parent = VisualTreeHelper.GetParent( elem );
			if ( elem != null && parent != null )
			{
				var panel = parent as Panel;
				var cc = parent as ContentControl;
				var cp = parent as ContentPresenter;
				var ic = parent as ItemsControl;
				var border = parent as Border;
				var popup = parent as Popup;

				// A Border gets a fresh empty Border as its child instead of null. A Panel or
				// ItemsControl removes the element, and a ContentControl, ContentPresenter or
				// Popup has its content or child cleared.
				if ( panel != null )
					panel.Children.Remove( elem );
				else if ( cc != null )
					cc.Content = null;
				else if ( cp != null )
					cp.Content = null;
				else if ( ic != null )
					ic.Items.Remove( elem );
				else if ( border != null )
					border.Child = new Border();
				else if ( popup != null )
					popup.Child = null;
				else
					throw new ArgumentException( "Cannot remove an element from a " + elem.Parent.GetType().Name );
			}
		}

		/// <summary>
		/// Breadth-first search of the visual tree that tests root itself first. The match closest
		/// to root by depth wins, with lower child indexes first among matches at the same depth,
		/// and null comes back when nothing matches.
		/// </summary>
		internal static FrameworkElement FindChild( this FrameworkElement root, Predicate<FrameworkElement> pred )
		{
			var queue = new Queue<DependencyObject>();
			queue.Enqueue( root );
			while ( queue.Count > 0 )
			{
				var elem = queue.Dequeue();
				if ( elem is FrameworkElement && pred( elem as FrameworkElement ) )
					return elem as FrameworkElement;
				if ( elem != null )
				{
					for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( elem ); i++ )
						queue.Enqueue( VisualTreeHelper.GetChild( elem, i ) );
				}
			}
			return null;
		}

		/// <summary>
		/// Computes the part of element that is not clipped away, in element's own coordinates. It
		/// starts from the root visual's full size and, for element and each ancestor from
		/// GetParentsPopup, intersects that size with the ancestor's Clip, its layout clip and its
		/// render bounds. Each of these is first shifted into the coordinates of the topmost
		/// ancestor, and location is element's origin in those same coordinates.
		/// </summary>
		internal static Rect GetAccumulatedClip( this FrameworkElement element, Point location )
		{
			Rect accumClip;
            var ce = PlatformIndependent.C1GetRootVisual(element) as FrameworkElement;
			accumClip = new Rect( 0, 0, ce.ActualWidth, ce.ActualHeight );

			// Intersects accumClip, which the closure captures and updates, with clip after moving
			// clip by local; a clip that does not overlap leaves a width or height of 0 rather
			// than a negative one. Example: accumClip (0,0,300,200) and clip (0,0,100,100) at
			// local (250,50) give (250,50,50,100).
			Action<Rect,Point> set = ( clip, local ) =>
			{
				clip.X += local.X;
				clip.Y += local.Y;

				var accumClipRight = Math.Min( accumClip.Right, clip.Right );
				var accumClipBottom = Math.Min( accumClip.Bottom, clip.Bottom );

				accumClip.X = Math.Max( accumClip.X, clip.X );
				accumClip.Y = Math.Max( accumClip.Y, clip.Y );
				accumClip.Width = Math.Max( accumClipRight - accumClip.X, 0 );
				accumClip.Height = Math.Max( accumClipBottom - accumClip.Y, 0 );
			};

			var parents = GetParentsPopup( element );
			foreach ( var lp in parents )
			{
				// This ancestor's origin relative to the last, topmost entry of the chain. Clip
				// rectangles are in the ancestor's local coordinates, so they are offset by this
				// point before they are intersected.
				var relataivePoint = lp.C1TransformToVisual( parents.Last() ).Transform( new Point() );
				if ( lp.Clip != null )
					set( lp.Clip.Bounds, relataivePoint );

				var lc = LayoutInformation.GetLayoutClip( lp );
				if ( lc != null )
					set( lc.Bounds, relataivePoint );
				set( new Rect( 0, 0, lp.RenderSize.Width, lp.RenderSize.Height ), relataivePoint );
			}

			// Converts the accumulated clip to element-local coordinates by subtracting location,
			// then clamps both edges to [0, ActualWidth] and [0, ActualHeight]. Example: clip X
			// 50, width 100, location X 80 and ActualWidth 200 give left = max(0, min(200, -30)) =
			// 0 and right = min(200, 70) = 70, so X is 0 and Width is 70.
			return new Rect
			{
				X = Math.Max( 0, Math.Min( element.ActualWidth, accumClip.X - location.X ) ),
				Y = Math.Max( 0, Math.Min( element.ActualHeight, accumClip.Y - location.Y ) ),
				Width = Math.Max( 0, Math.Min( element.ActualWidth, accumClip.Width + accumClip.X - location.X ) ) - Math.Max( 0, Math.Min( element.ActualWidth, accumClip.X - location.X ) ),
				Height = Math.Max( 0, Math.Min( element.ActualHeight, accumClip.Height + accumClip.Y - location.Y ) ) - Math.Max( 0, Math.Min( element.ActualHeight, accumClip.Y - location.Y ) ),
			};
		}

		/// <summary>
		/// Finds element's origin in root visual coordinates and delegates to the overload above;
		/// an ArgumentException while transforming yields an empty Rect.
		/// </summary>
		internal static Rect GetAccumulatedClip( this FrameworkElement element )
		{
			var location = new Point();
			try
			{
				location = element.C1TransformToVisual( PlatformIndependent.C1GetRootVisual( element ) ).Transform( new Point( 0, 0 ) );
			}
			catch ( ArgumentException )
			{
				return new Rect();
			}
			return GetAccumulatedClip( element, location );
		}

		internal static Size ActualSize( this FrameworkElement element )
		{
			return new Size( element.ActualWidth, element.ActualHeight );
		}

		/// <summary>
		/// Copies each Setter of style onto element as a local value, so these values take
		/// precedence over any style the element has. Triggers and entries that are not Setters are
		/// ignored, and only the style's own Setters collection is read, so the setters of a
		/// BasedOn style are not visited.
		/// </summary>
		internal static void ApplyStyle( this FrameworkElement element, Style style )
		{
			foreach ( Setter setter in style.Setters.OfType<Setter>() )
			{
				object value = setter.Value;
				// A DoubleCollection is copied item by item, so the element gets its own
				// collection instance rather than the one the style holds.
				if ( setter.Value is System.Windows.Media.DoubleCollection )
				{
					var col = new System.Windows.Media.DoubleCollection();
					foreach ( double d in setter.Value as System.Windows.Media.DoubleCollection )
					{
						var db = (double)d;
						col.Add( db );
					}
					value = col;
				}
				element.SetValue( setter.Property, value );
			}
		}

		internal static bool IsInDesignMode( this FrameworkElement element )
		{
            return DesignerProperties.GetIsInDesignMode(element);
		}

		/// <summary>
		/// Binds dp to the member that expr names on source; for example x =&gt; x.Width binds the
		/// path "Width". The internal overload decides when an existing value is kept.
		/// </summary>
		public static void SetBinding<T>( this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T,object>> expr )
		{
			SetBinding( target, dp, source, GetMemberName<T>( expr ), null );
		}

        public static void SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> expr, IValueConverter converter)
        {
            SetBinding(target, dp, source, GetMemberName<T>(expr), converter);
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to this overload fails to compile.
        /// </summary>
        [Obsolete("Use generic overload instead in order to check sourceProperty existence at compilation time.", true)]
		public static void SetBinding( this FrameworkElement target, DependencyProperty dp, object source, string sourcePropertyName )
		{
			SetBinding( target, dp, source, sourcePropertyName, null );
		}

		/// <summary>
		/// Identity token placed in ConverterParameter to tag the bindings this class creates; it
		/// is only ever compared by reference.
		/// </summary>
		private static object _bindingMarker = new object();
		/// <summary>
		/// Binds dp only when it has no local value, or when its local value is a binding this
		/// method made earlier, recognised by _bindingMarker as its ConverterParameter. A value or
		/// binding set by other code is therefore kept, and repeated calls here replace their own
		/// binding. The marker also reaches converter as its parameter.
		/// </summary>
		internal static void SetBinding( this FrameworkElement target, DependencyProperty dp, object source, string sourcePropertyName, IValueConverter converter )
		{
			var value = target.ReadLocalValue( dp );
			var be = value as BindingExpression;
			var isMarked = be != null && object.ReferenceEquals( be.ParentBinding.ConverterParameter, _bindingMarker );
			if ( object.ReferenceEquals( value, DependencyProperty.UnsetValue ) || isMarked )
			{
				target.SetBinding( dp, new Binding( sourcePropertyName )
				{
					Source = source,
					Converter = converter,
					ConverterParameter = _bindingMarker
				} );

                // #104348 - if Style is set to the target then explicitly clear the property
                // to tell that value should be taken from the Style.
                if (target.Style != null && target.Style.Contains(dp))
                    target.ClearValue(dp);
			}
		}

		/// <summary>
		/// Invalidates measure on target and then, depth-first, on its visual descendants. The
		/// recursion only continues through FrameworkElement children, so descendants below a
		/// visual of any other type are not reached.
		/// </summary>
		internal static void InvalidateVisualTree( this FrameworkElement target )
		{
			target.InvalidateMeasure();
			for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( target ); i++ )
			{
				var element = VisualTreeHelper.GetChild( target, i ) as FrameworkElement;
				if ( element != null )
					element.InvalidateVisualTree();
			}
		}

		/// <summary>
		/// Looks only at the style's own Setters; triggers and a BasedOn style are not searched.
		/// </summary>
		internal static bool Contains(this Style style, DependencyProperty dependencyProperty)
		{
			foreach (var item in style.Setters.OfType<Setter>())
				if (item.Property == dependencyProperty)
					return true;
			return false;
		}

		/// <summary>
		/// Maps elem's point at (HorizontalOffset, VerticalOffset) into sv, which gives elem's
		/// position shifted by the current scroll offsets, that is, its place in the scrolled
		/// content. The rect then spans elem's actual size from that point.
		/// </summary>
		internal static void ScrollIntoView( this ScrollViewer sv, FrameworkElement elem )
		{
			var startPos = new Point( sv.HorizontalOffset, sv.VerticalOffset );
			var p1 = elem.C1TransformToVisual( sv ).Transform( startPos );
			var p2 = new Point( p1.X + elem.ActualWidth, p1.Y + elem.ActualHeight );
			var r = new Rect( p1, p2 );
			sv.ScrollIntoView( r );
		}

		/// <summary>
		/// Scrolls as little as possible on each axis. If the rect starts before the viewport, its
		/// left or top edge is aligned; otherwise, if it ends after the viewport, its right or
		/// bottom edge is aligned. Example: offset 100, viewport width 200 and a rect from 150 to
		/// 350 give 100 &lt; 350 - 200, so the offset becomes 150.
		/// </summary>
		internal static void ScrollIntoView( this ScrollViewer sv, Rect r )
		{
			if ( sv.HorizontalOffset > r.Left )
				sv.ScrollToHorizontalOffset( r.Left );
			else if ( sv.HorizontalOffset < r.Right - sv.ViewportWidth )
				sv.ScrollToHorizontalOffset( r.Right - sv.ViewportWidth );
			if ( sv.VerticalOffset > r.Top )
				sv.ScrollToVerticalOffset( r.Top );
			else if ( sv.VerticalOffset < r.Bottom - sv.ViewportHeight )
				sv.ScrollToVerticalOffset( r.Bottom - sv.ViewportHeight );
		}
		/// <summary>
		/// True only when the whole rect lies inside the viewport on both axes, with padding added
		/// to each bound. Example on the horizontal axis with padding 0, viewport 200 and offset
		/// 100: a rect from 120 to 280 is visible, but one from 120 to 320 is not, because 100 &lt;
		/// 320 - 200.
		/// </summary>
		internal static bool IsVisible( this ScrollViewer sv, Rect r )
		{
			return sv.HorizontalOffset <= r.Left + sv.Padding.Left &&
							sv.HorizontalOffset >= r.Right - sv.ViewportWidth + sv.Padding.Left &&
							sv.VerticalOffset <= r.Top + sv.Padding.Top &&
							sv.VerticalOffset >= r.Bottom - sv.ViewportHeight + sv.Padding.Top;
		}

		/// <summary>
		/// Builds a new Run with the same text, font, foreground, language and decoration values,
		/// assigned rather than cloned. Other properties, Background among them, keep their
		/// defaults.
		/// </summary>
		internal static Run Copy( this Run run )
		{
			var r = new Run();
			r.FontFamily = run.FontFamily;
			r.FontSize = run.FontSize;
			r.FontStretch = run.FontStretch;
			r.FontStyle = run.FontStyle;
			r.FontWeight = run.FontWeight;
			r.Foreground = run.Foreground;
			r.Language = run.Language;
			r.Text = run.Text;
			r.TextDecorations = run.TextDecorations;
			return r;
		}

		internal static Orientation Opposite( this Orientation value ) { return value == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal; }

		/// <summary>
		/// False maps to Collapsed, so Hidden is never produced here; in ToBool, Hidden and
		/// Collapsed both give false.
		/// </summary>
		internal static Visibility ToVisibility( this bool b )
		{
			return b ? Visibility.Visible : Visibility.Collapsed;
		}

		internal static bool ToBool( this Visibility v )
		{
			return v == Visibility.Visible;
		}

		/// <summary>
		/// PropertyInfoProvider.GetPropertyValue is tried first, and only when it returns false
		/// does the reflection-based non-generic overload resolve the path. A null value, an empty
		/// path or a null result give default(T), and a non-null result of another type makes the
		/// cast throw InvalidCastException.
		/// </summary>
		internal static T GetPropertyValue<T>( this object value, string path )
		{
			if ( value == null || string.IsNullOrEmpty( path ) )
				return default(T);

			object result;
			if ( PropertyInfoProvider.GetPropertyValue( value, path, out result ) )
				return (T)result;

			// Get the property value using the property path supplied
			var pd = value.GetPropertyValue( path );
			if ( pd == null )
				return default( T );

			return (T)pd;
		}

		/// <summary>
		/// Resolves a property path by reflection. A path with a dot splits at the first '.' and
		/// recurses, so "A[0].B" reads "A[0]" and then "B". "Items[2]" reads Items and then
		/// recurses with "[2]", where a bare "[2]" uses an int indexer named Item or, failing that,
		/// IList. A non-numeric "[key]" uses a string indexer. A missing plain property or a null
		/// intermediate value gives null.
		/// </summary>
		internal static object GetPropertyValue( this object target, string path )
		{
			if ( target == null || string.IsNullOrEmpty( path ) )
				return null;

			object item;
			if ( path.Contains( "." ) )
			{
				// If the path contains more path separators, obtain the intermediary 
				// obect by recursion, and recur again with the remainder of the path
				item = GetPropertyValue( target, path.Substring( 0, path.IndexOf( '.' ) ) );
				return GetPropertyValue( item, path.Substring( path.IndexOf( '.' ) + 1 ) );
			}
			else if ( path.Contains( "[" ) )
			{
				var prop = path.Substring( 0, path.IndexOf( '[' ) );
				// The text between the first '[' and the first ']', for example "2" for
				// "Items[2]".
				var indexer = path.Substring( path.IndexOf( '[' ) + 1, path.IndexOf( ']' ) - path.IndexOf( '[' ) - 1 );

				PropertyInfo pi = null;
				int index;
				if ( int.TryParse( indexer, out index ) )
				{
					if ( string.IsNullOrEmpty( prop ) )
					{
						pi = target.GetType().GetProperty( "Item", null, new Type[] { typeof( int ) } );
						if ( pi == null )
						{
							var list = target as System.Collections.IList;
							return list != null ? list[index] : null;
						}
						return pi.GetValue( target, new object[] { index } );
					}
					else
					{
						item = target.GetPropertyValue( prop );
						return item.GetPropertyValue( path.Substring( path.IndexOf( '[' ), path.IndexOf( ']' ) - path.IndexOf( '[' ) + 1 ) );
					}
				}
				else
				{
					if ( string.IsNullOrEmpty( prop ) )
					{
						pi = target.GetType().GetProperty( "Item", null, new Type[] { typeof( string ) } );
						return pi.GetValue( target, new object[] { indexer } );
					}
					else
					{
						item = target.GetPropertyValue( prop );
						return item.GetPropertyValue( path.Substring( path.IndexOf( '[' ), path.IndexOf( ']' ) - path.IndexOf( '[' ) + 1 ) );
					}
				}
			}

            var pi2 = target.GetType().GetProperty(path);
            if (pi2 == null)
                return null;
            return pi2.GetValue(target, null);
		}

		/// <summary>
		/// Invokes the public parameterless constructor and casts the result to T. A type without
		/// one raises InvalidOperationException naming the type.
		/// </summary>
		public static T New<T>( this Type type )
		{
			var ctor = type.GetConstructor( new Type[] { } );
			if ( ctor == null )
				throw new InvalidOperationException( string.Format( "Cannot find a default constructor for type {0}", type.FullName ) );
			T result = (T)ctor.Invoke( new object[] { } );

			return result;
		}

		/// <summary>
		/// Creates the instance in the same way, then passes it to initializers when that is not
		/// null.
		/// </summary>
		public static T New<T>( this Type type, Action<T> initializers )
		{
			T result = New<T>( type );
			if ( initializers != null )
				initializers( result );
			return result;
		}

		/// <summary>
		/// For Nullable&lt;X&gt; this returns X, so int? gives int; any other type, null included,
		/// is returned unchanged.
		/// </summary>
		public static Type GetNonNullableType( this Type type )
		{
			if ( IsNullableType( type ) )
				return type.GetGenericArguments()[0];
			return type;
		}

		public static bool IsNullableType( this Type type )
		{
			return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof( Nullable<> );
		}

		/// <summary>
		/// Matches exact types only, so int?, char and enums all return false; a nullable has to go
		/// through GetNonNullableType first to be classified.
		/// </summary>
		public static bool IsNumeric( this Type type )
		{
			return
				type == typeof( double ) ||
				type == typeof( float ) ||
				type == typeof( int ) ||
				type == typeof( uint ) ||
				type == typeof( long ) ||
				type == typeof( ulong ) ||
				type == typeof( short ) ||
				type == typeof( ushort ) ||
				type == typeof( sbyte ) ||
				type == typeof( byte ) ||
				type == typeof( decimal );
		}

		/// <summary>
		/// The integral (8), signed (4), unsigned (4) and non-integral (3) checks split the same
		/// eleven types that IsNumeric accepts, and each type falls in exactly one of the signed,
		/// unsigned or non-integral groups.
		/// </summary>
		public static bool IsNumericIntegral( this Type type )
		{
			return
				type == typeof( int ) ||
				type == typeof( uint ) ||
				type == typeof( long ) ||
				type == typeof( ulong ) ||
				type == typeof( short ) ||
				type == typeof( ushort ) ||
				type == typeof( sbyte ) ||
				type == typeof( byte );
		}

		public static bool IsNumericIntegralSigned( this Type type )
		{
			return
				type == typeof( int ) ||
				type == typeof( long ) ||
				type == typeof( short ) ||
				type == typeof( sbyte );
		}

		public static bool IsNumericIntegralUnsigned( this Type type )
		{
			return
				type == typeof( uint ) ||
				type == typeof( ulong ) ||
				type == typeof( ushort ) ||
				type == typeof( byte );
		}

		public static bool IsNumericNonIntegral( this Type type )
		{
			return
				type == typeof( double ) ||
				type == typeof( float ) ||
				type == typeof( decimal );
		}

		/// <summary>
		/// Returns the distinct values of an enum in the order reflection lists its public fields,
		/// cast to T. The enum's special-named instance value field is skipped, so only the named
		/// constants remain, and aliases that share a value appear once.
		/// </summary>
		public static IList<T> GetEnumValues<T>( this Type enumType )
		{
			if ( enumType == null )
				throw new ArgumentNullException( "enumType" );
			if ( !enumType.IsEnum )
				throw new InvalidOperationException( string.Format( "{0} should be a an EnumType", enumType.Name ) );

			var result = new List<T>();

			foreach ( var field in enumType.GetFields() )
			{
				// Do not look at special names
				if ( field.IsSpecialName )
					continue;

				// The constants are static fields, so the argument passed to GetValue plays no
				// part in the value read.
				var value = (T)field.GetValue( enumType );
				if ( !result.Contains( value ) )
					result.Add( value );
			}
			return result;
		}

		/// <summary>
		/// Constructs a C1RelativePopup from relativeElement, the anchor callback and popup. The
		/// new instance is neither stored nor returned here, and the other overloads add position
		/// callbacks or the flow-direction flag.
		/// </summary>
		public static void MakeRelative( this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations )
		{
			new C1RelativePopup( relativeElement, getLocations, popup );
		}

		public static void MakeRelative( this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition )
		{
			new C1RelativePopup( relativeElement, getLocations, getPosition, getReferencePosition, popup );
		}

        internal static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, bool ignoreFlowDirection)
        {
            new C1RelativePopup(relativeElement, getLocations, popup, ignoreFlowDirection);
        }

        internal static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition, bool ignoreFlowDirection)
        {
            new C1RelativePopup(relativeElement, getLocations, getPosition, getReferencePosition, popup, ignoreFlowDirection);
        }

		#region Misc

		public static Uri GetAbsoluteUri( string uriString )
		{
			if ( !uriString.StartsWith( "http://", StringComparison.OrdinalIgnoreCase ) )
			{
				if ( uriString.StartsWith( "/" ) )
					uriString = uriString.Substring( 1 );

                Uri uri = BrowserInteropHelper.IsBrowserHosted ? BrowserInteropHelper.Source : new Uri( System.Reflection.Assembly.GetEntryAssembly().Location );
				// Drops any '#' fragment and keeps everything up to and including the last '/',
				// which is the directory of the base.
				string uriComponent = uri.AbsoluteUri.Split( new char[] { '#' } )[0];
				int iIndexOf = uriComponent.LastIndexOf( '/' );
				uriString = uriComponent.Substring( 0, iIndexOf + 1 ) + uriString;
			}
			return ( new Uri( uriString, System.UriKind.Absolute ) );
		}
		#endregion

		/// <summary>
		/// Binds sourceDProperty on source two-way to the path on target, so a change on either
		/// side flows to the other.
		/// </summary>
		internal static void Bind( FrameworkElement source, DependencyProperty sourceDProperty, FrameworkElement target, string targetPropertyPath)
		{
			source.SetBinding(sourceDProperty, new Binding(targetPropertyPath) { Mode = BindingMode.TwoWay, Source = target });
		}

		internal static IEnumerable<UIElement> HitTestProjectionWorkaround( this UIElement element, Point intersectingPoint )
		{
			return element.HitTest( intersectingPoint );
		}

		/// <summary>
		/// Climbs visual parents. At the top of a visual tree it crosses to the logical parent only
		/// when that parent is a Popup, so content in a popup resolves to the top of the tree that
		/// hosts the popup. An element with no parent returns itself.
		/// </summary>
		internal static UIElement GetTopMostParent( this UIElement element )
		{
			var current = element;
			while ( true )
			{
				var visUpwards = VisualTreeHelper.GetParent( current ) as UIElement;
				if ( visUpwards != null )
				{
					current = visUpwards;
				}
				else
				{
					var fwe = current as FrameworkElement;
					if ( fwe == null )
						break;
					var logParent = fwe.Parent as UIElement;
					if ( logParent == null || !( logParent is Popup ) )
						break;
					current = logParent;
				}
			}
			return current;
		}

		/// <summary>
		/// Translates intersectingPoint from root visual coordinates into element's, runs
		/// InputHitTest, and returns the hit UIElement followed by its visual ancestors up to and
		/// including element, innermost first. The list is empty when element or the root is null
		/// or nothing is hit, and it ends early at an object that is not a Visual or when GetParent
		/// throws.
		/// </summary>
		internal static IEnumerable<UIElement> HitTest( this UIElement element, Point intersectingPoint )
		{
			var result = new List<UIElement>();

			if ( element == null )
				return result;

            var rootElement = PlatformIndependent.C1GetRootVisual(element);
			if ( rootElement == null )
				return result;

            DependencyObject dobj = element.InputHitTest(rootElement.TranslatePoint(intersectingPoint, element)) as DependencyObject;
			if ( dobj != null )
			{
				// Find the parent UIElement
				UIElement eachUIE;
				do
				{
					eachUIE = dobj as UIElement;

					if ( eachUIE != null )
						result.Add( eachUIE );

					try
					{
						dobj = dobj is Visual ? VisualTreeHelper.GetParent( dobj ) : null;
					}
					catch
					{
						// Some caught exceptions:
						// System.Windows.Media.VisualTreeHelper.GetParent(): DependencyObject object is not a Visual or Visual3D object and cannot be used here.
						break;
					}
				} while ( eachUIE != element && dobj != null );
			}
			return result;
		}

        /// <summary>
        /// Runs a geometry hit test with a rectangle whose top-left is translated from root
        /// coordinates into element's, while its size is used unchanged. The filter prunes subtrees
        /// that are hidden, not hit-test visible or disabled, and the callback stops at the first
        /// hit. The result is then built as in the point overload, from that hit up to element.
        /// </summary>
        internal static IEnumerable<UIElement> HitTest(this UIElement element, Rect intersectingRect)
        {
            var result = new List<UIElement>();           

            if (element == null)
                return result;

            var rootElement = PlatformIndependent.C1GetRootVisual(element);
            if (rootElement == null)
                return result;

            var pt1 = rootElement.TranslatePoint(intersectingRect.TopLeft, element);           
            var geometry = new RectangleGeometry(new Rect( pt1, intersectingRect.Size));

            DependencyObject hitResult = null;

            VisualTreeHelper.HitTest(element,
            (potentialHitTestTarget) =>
            {
                var uiEl = potentialHitTestTarget as UIElement;
                if (uiEl != null)
                {
                    if (!uiEl.IsVisible || !uiEl.IsHitTestVisible || !uiEl.IsEnabled)
                    {
                        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                    }
                }

                return HitTestFilterBehavior.Continue;
            },
            (hitTestResult) =>
            {
                hitResult = hitTestResult.VisualHit;
                return HitTestResultBehavior.Stop;
            },
            new GeometryHitTestParameters(geometry));

            if (hitResult != null)
            {
                UIElement eachUIE;
                do
                {
                    eachUIE = hitResult as UIElement;

                    if (eachUIE != null)
                        result.Add(eachUIE);

                    hitResult = VisualTreeHelper.GetParent(hitResult);

                } while (eachUIE != element && hitResult != null);
            }
            return result;
        }

		// Workaround for MS defect when transform is applied to visual with non-zero RenderOffset
		public static GeneralTransform C1TransformToVisual( this UIElement element, UIElement visual )
		{
			// Builds the transform from element coordinates to visual, using the root visual when
			// visual is null. If visual is an ancestor, the chain from element up to it is
			// composed directly. Otherwise visual's chain is walked until it meets element's
			// chain, and the transforms for visual's part are added in inverted form. Having no
			// common ancestor, or any exception, gives identity.
			try
			{
				if ( visual == null )
                    visual = PlatformIndependent.C1GetRootVisual(element);
				if ( visual == null )
					return new MatrixTransform { Matrix = Matrix.Identity };

				IList<Visual> parentChain;
				IList<Visual> parentChain2 = null;
				IList<Transform> nonStdTrfs;
				IList<Transform> nonStdTrfs2 = null;

				// Generate element's parent chain
				var toVisualFound = element.GetTransformChain( new[] { visual }, out parentChain, out nonStdTrfs );

				// If visual element is in another window, generate its parent chain and look for a common parent
				
				if ( !toVisualFound )
				{
					if ( !visual.GetTransformChain( parentChain, out parentChain2, out nonStdTrfs2 ) )
						return Transform.Identity; // If both element and visual have no common parent, return identity matrix
				}

				int firstTrfIndex;
				if ( toVisualFound )
				{
					firstTrfIndex = parentChain.Count;
				}
				else // We have a common parent. Have to find it and complete transform up to it.
				{
					// The last entry of parentChain2 is the first of visual's ancestors that also
					// lies in element's chain; element's chain is cut just after it, so both parts
					// end at that shared ancestor.
					var indexOfCommonParent = parentChain.IndexOf( parentChain2[parentChain2.Count - 1] );
					firstTrfIndex = indexOfCommonParent + 1;
				}

				var trfGroup = new TransformGroup();

				// Apply standard transforms to first element's parent chain
				ProcessTransformChain( trfGroup, parentChain, nonStdTrfs, firstTrfIndex );

				// If we were unable to reach target element from firstElement, then apply inverse transform
				// of transform chain of secondElement relative to its parent chain
				if ( !toVisualFound )
				{
					var trfColl = trfGroup.Children;

					var elem1Count = trfColl.Count;
					// Each transform added for visual's part is replaced in place by its own
					// inverse.
					ProcessTransformChain( trfGroup, parentChain2, nonStdTrfs2, parentChain2.Count );
					for ( int i = elem1Count; i < trfColl.Count; i++ )
						trfColl[i] = (Transform)trfColl[i].Inverse;
				}
				// Return single transform if the group contains only one transform
				if ( trfGroup.Children.Count == 1 )
					return trfGroup.Children[0];
				return trfGroup;
			}
			catch
			{
				return new MatrixTransform { Matrix = Matrix.Identity };
			}
        }

        // Except for the following, this method behaves the same as the
        // UIElement.IsAncestorOf() method:  if the two elements have a common
        // ancestor, then the common ancestor will be traversed and the
        // descendant compared to successive children until the ancestor is
        // found or there are no more elements to compare.
        //
        // The one deviation is that if the ancestor generates a popup that
        // hosts the descendant, far as I can tell, this method will detect
        // correctly that the popup is part of the ancestor. The regular
        // IsAncestorOf() method does not do this, because popups are not
        // part of the visual tree by definition (they are separate trees,
        // in fact).
        //
        // Arguably, though, this type of detection is at least somewhat in
        // the spirit of the method as it seems that most of the time if
        // IsAncestor() returns false, it's because elements like popups are
        // in their own visual trees and neither can be said to be an
        // ancestor of the other, really.
        internal static bool IsAncestorOfPopupAware(this UIElement ancestor, DependencyObject descendant)
        {
            while (descendant != null)
            {
                if (ancestor == descendant)
                    return true;

                var fe = descendant as FrameworkElement;
                if (fe != null)
                {
                    var popup = fe.Parent as Popup;
                    if (popup != null)
                    {
                        descendant = popup;
                        continue;
                    }
                }

                descendant = VisualTreeHelper.GetParent( descendant );
            }

            return false;
        }

		/// <summary>
		/// Walks from transformSource up through its ancestors and records the chain in
		/// parentChain, with one parallel nonStandardTransforms entry per step. A null entry means
		/// the step can use TransformToAncestor, and a non-null entry is an explicit transform for
		/// a popup step. It returns true as soon as an element of transformTargets is reached, with
		/// that element as the last entry, and false when the top is reached first.
		/// </summary>
		private static bool GetTransformChain( this Visual transformSource, IList<Visual> transformTargets, out IList<Visual> parentChain, out IList<Transform> nonStandardTransforms )
		{
			parentChain = new List<Visual>();
			nonStandardTransforms = new List<Transform>();

			parentChain.Add( transformSource );

			if ( transformTargets.IndexOf( transformSource ) >= 0 )
			{
				// When the source is itself a target, the chain holds only the source, with an
				// identity entry.
				nonStandardTransforms.Add( Transform.Identity );
				return true;
			}

			nonStandardTransforms.Add( null );

			var element = transformSource;
			Visual nextParent;
			for ( var parent = (Visual)VisualTreeHelper.GetParent( element ); parent != null; parent = nextParent )
			{
				Transform renderOffsetTrf = null;
				nextParent = null;

                // #104182: Popup needs to be treated specially because its position is represented as an
                // HO/VO offset between the popup and its Visual parent *not* an actual parent-child relationship.
                // These following twn blocks implement the translations to account for the offset

				var popup = parent as Popup;
				var childPopup = element as Popup;
                // Moving up from a popup to its parent records the popup's offsets as an explicit
                // translation, or identity when both offsets are zero. When the parent is a popup,
                // the walk continues at its PlacementTarget.
                if (childPopup != null)
                    renderOffsetTrf = childPopup.HorizontalOffset == 0 && childPopup.VerticalOffset == 0 ?
                        Transform.Identity : new TranslateTransform(childPopup.HorizontalOffset, childPopup.VerticalOffset);
				else if ( popup != null )
				{
					renderOffsetTrf = Transform.Identity;
					nextParent = popup.PlacementTarget;
				}
			
				// With no override, the next parent is the visual parent. If there is none and
				// parent is not a popup, a Popup logical parent lets the walk continue across the
				// popup boundary; the cast assumes parent is a FrameworkElement.
				if ( nextParent == null )
				{
					nextParent = VisualTreeHelper.GetParent( parent ) as Visual;
					if ( nextParent == null && popup == null )
					{
						var inFrameWorkEl = (FrameworkElement)parent;
						var isPopupContent = inFrameWorkEl.Parent as Popup;
						if ( isPopupContent != null )
							nextParent = isPopupContent;
					}
				}

				parentChain.Add( parent );
				nonStandardTransforms.Add( renderOffsetTrf );
				if ( transformTargets.IndexOf( parent ) >= 0 )
					return true;

				element = parent;
			}
			return false;
		}

		/// <summary>
		/// Turns the first chainLength entries of a chain into transforms in transformGroup. Each
		/// run of null entries collapses into one TransformToAncestor call between its ends, and
		/// each non-null entry is appended as it is. Example: chain A, B, C with all entries null
		/// and chainLength 3 yields only A.TransformToAncestor(C), while a chainLength of 1 adds
		/// nothing and leaves an empty, identity group.
		/// </summary>
		private static void ProcessTransformChain( TransformGroup transformGroup, IList<Visual> elementChain, IList<Transform> nonStandardTransforms, int chainLength )
		{
			var nextElement = elementChain[0];
			var lastRelElement = nextElement;
			var trfColl = transformGroup.Children;
			for ( var i = 1; i <= chainLength - 1; i++ )
			{
				var renderOffsetTrf = nonStandardTransforms[i];
				var element = elementChain[i];

				if ( renderOffsetTrf != null ) // have non-standard transform for the element
				{
					// Accumulate standard transform of elements between last non-standard transform
					// element and the actual element
					if ( nextElement != lastRelElement )
						trfColl.AddToTransformCollection( nextElement.TransformToAncestor( lastRelElement ) );

					nextElement = element; // Actual element becomes last relative element
					trfColl.Add( renderOffsetTrf );
				}
				else if ( i == chainLength - 1 ) // else if we have standard transform up to the last element
					trfColl.AddToTransformCollection( nextElement.TransformToAncestor( element ) );

				lastRelElement = element;
			}
		}

		/// <summary>
		/// Flattens a TransformGroup into its children, so the collection stays one level deep. Any
		/// other GeneralTransform must be a Transform, or the cast throws.
		/// </summary>
		private static void AddToTransformCollection( this TransformCollection transformCollection, GeneralTransform transform )
		{
			var tg = transform as TransformGroup;
			if ( tg != null )
			{
				foreach ( var tr in tg.Children )
					transformCollection.Add( tr );
			}
			else
				transformCollection.Add( (Transform)transform );
		}

        /// <summary>
        /// Writes the keyboard-focused element's Name, or "no-name", together with its type name to
        /// debug output; nothing is written when no element has focus.
        /// </summary>
        internal static void WriteFocusedElement()
        {        
            var focused = PlatformIndependent.GetKeyboardFocusedElement();
            var nm = focused != null ? (string)focused.GetValue(FrameworkElement.NameProperty) : null;
            var s = string.IsNullOrEmpty(nm) ? "no-name" : nm;
            if (focused != null)
                System.Diagnostics.Debug.WriteLine(string.Format("{0} ({1})", s, focused.GetType().Name));
        }

        /// <summary>
        /// Captures only when no element holds mouse capture and the left button is pressed,
        /// returning CaptureMouse's result in that case and false otherwise.
        /// </summary>
        internal static bool TryCaptureMouse(this UIElement element)
        {
            if (Mouse.Captured != null)
                return false;

            if (Mouse.LeftButton == MouseButtonState.Pressed)
                return element.CaptureMouse();

            return false;
        }


        /// <summary>
        /// Euclidean distance; for example (0,0) to (3,4) gives 5.
        /// </summary>
        public static double Distance(this Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow((p2.X - p1.X), 2) + Math.Pow((p2.Y - p1.Y), 2));
        }

        /// <summary>
        /// True when list holds at least one of values, compared with List.Contains equality, and
        /// the check stops at the first match. An empty values array gives false.
        /// </summary>
        public static bool ContainsAny<T>(this List<T> list, params T[] values)
        {
            bool result = false;
            foreach (var item in values)
            {
                result = list.Contains(item);
                if (result)
                    break;
            }
            return result;
        }

		#region Private Methods

		/// <summary>
		/// Extracts the member name from a lambda such as x =&gt; x.Name. A value-type member is
		/// wrapped in a Convert node to reach object, so the UnaryExpression's operand is used; for
		/// example x =&gt; x.Width gives "Width". Any other body, such as a method call, makes the
		/// cast throw InvalidCastException.
		/// </summary>
		internal static string GetMemberName<T>( Expression<Func<T,object>> expr )
		{
			var bodyExpr = expr.Body;
			var memberExpr = bodyExpr as MemberExpression;
			if ( memberExpr == null )
				memberExpr = (MemberExpression)( (UnaryExpression)bodyExpr ).Operand;

			return memberExpr.Member.Name;
		}
		#endregion
	}
}
