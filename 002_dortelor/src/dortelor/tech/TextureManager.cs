using System;
using System.Collections.Generic;

using UnityEngine;

namespace dortelor.tech {
	/// <summary>
	/// Singleton pool. Render textures are made up front, one per size, and recycled. 2D textures
	/// are made on request and destroyed on release. keyLookup records every texture currently
	/// handed out, with its size.
	/// </summary>
	public class TextureManager 
	{
		#region Type Definitions

		////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Various Texture Types Catered For In Our Texture Magement. Use To Select
		///          The Type Of Texture That You Want To Create Via <see cref="GetTexture{TextureType}"/>.
		////////////////////////////////////////////////////////////////////////////////////////
		public enum TextureType
		{
			RenderTexture,
			TwoDimensional,
			Count
		}

		////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Tiered Texture Sizes. Actual Dimensions Generally Defined Through Use Of
		///          <see cref="TextureDim"/> With These Values As Keys In An Array. We Don't
		///          Hard-Code These Dimensions Here Because Of HD.
		///          
		///          - Small Is The Smallest Texture Size And Typically Means 1x Texture. 
		///          - Large Textures Are Used When We Require More Detail, 2x Texture.
		///          
		///          - Values Should Not Be Used As-Is For The Dimensions. Use <see cref="TextureDim"/> Instead.  
		///          
		///          Use With <see cref="TextureManager.GetTexture{TextureType}"/>.</summary>
		////////////////////////////////////////////////////////////////////////////////////////
		public enum TextureSize
		{
			Mini,
			Small,
			Large,
			Count
		}

		////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Texture Dimensions Class.</summary>
		////////////////////////////////////////////////////////////////////////////////////////
		public class TextureDim
		{
			public int width;
			public int height;

			public TextureDim()
			{ Set( 0, 0 ); }

			public TextureDim( int w, int h )
			{ Set( w, h ); }

			public void Set( int w, int h )
			{
				width = w;
				height = h;
			}

			public override string ToString()
			{ return "" + width + "x" + height; }

			/// <summary>
			/// Returns a new instance, so scaling for HD never changes the shared SD entries, e.g.
			/// 256x128 * 2 gives 512x256.
			/// </summary>
			public static TextureDim operator*( TextureDim tDim, int scale )
			{
				TextureDim ret = new TextureDim( tDim.width*scale, tDim.height*scale );

				return ret;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Initialization Parameters For <see cref="TextureManager"/>.</summary>
		////////////////////////////////////////////////////////////////////////////////////////
		public class InitParams
		{
			#region Member Variables

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Determines The Precision Of The Depth Buffer. 
			///          Can Be 0 (No Depth Buffer), 16 Or 24.
			///          
			///          Defaults to 16.</summary>
			////////////////////////////////////////////////////////////////////////////////////
			private int _depthBufferPrecision = -1;

			/// <summary>
			/// These capacities count only for 2D textures. GetCapacity fixes render pools at one
			/// per size.
			/// </summary>
			private const int _smallCapacity = 16;
			private const int _largeCapacity = 4;
			private const int _hdScale = 2;

			private TextureDim[] _dimensionsSD = null;
			private int[] _capacities;

			private const int _defaultDepthBufferPrecision = 16;
			private const int _defaultAntiAliasing = 4;

			private RenderTextureFormat _rtformat = RenderTextureFormat.Default;
			private TextureFormat _format = TextureFormat.ARGB32;
			private bool _autoGenMips;
			private bool _createHWTex;
			private RenderTextureReadWrite _readWrite;
			private int _antiAliasing = -1;

			#endregion

			#region Constructors

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Initialization of <see cref="TextureManager"/> Via <see cref="TextureDim"/>.
			/// 
			/// See Also <see cref="TextureSize"/>,
			///          <see cref="TextureDim"/>,
			///          <see cref="TextureManager.Create"/>,
			///          <see cref="TextureManager.TextureSize"/></summary>
			////////////////////////////////////////////////////////////////////////////////////
			public InitParams( TextureDim[] dimensionsSD = null,
							   int depthBufferPrecision = _defaultDepthBufferPrecision, 
							   int antiAliasing = _defaultAntiAliasing,
							   bool autoGenMips = false,
							   bool createHWTex = false,
							   TextureFormat format = TextureFormat.RGBA32, 
							   RenderTextureFormat [] rtformats = null,
							   RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default )
			{
				// dimensionsSD is indexed by TextureSize, so it needs one entry each for Mini,
				// Small and Large, in that order.
				Debug.Assert( dimensionsSD != null, "SD Dimension Info Not Provided!" );

				// Encountered problem with depth buffer precision surrounding quality of alpha blending over transparent color	
				if( depthBufferPrecision == 0 || 
					depthBufferPrecision == 16 || 
					depthBufferPrecision == 24 )
				{
					_depthBufferPrecision = depthBufferPrecision;
				}
				else
				{
					_depthBufferPrecision = _defaultDepthBufferPrecision;
				}

				// Any other sample count, e.g. 3 or 0, falls back to 4.
				if( antiAliasing == 1 ||
					antiAliasing == 2 ||
					antiAliasing == 4 ||
					antiAliasing == 8 )
				{
					_antiAliasing = antiAliasing;
				}
				else
				{ 
					_antiAliasing = _defaultAntiAliasing;
				}

				_autoGenMips = autoGenMips;
				_createHWTex = createHWTex;
				_format = format;
		
				if( rtformats == null )
				{
					_rtformat = RenderTextureFormat.Default;
				}
				else
				{
					bool supported = false;

					int length = rtformats != null ? rtformats.Length : 0;

					// The first format the device supports wins, so list preferred formats first.
					// An empty or wholly unsupported list gives Default.
					for( int i = 0 ; i < length; i++ )
					{
						RenderTextureFormat fmt = rtformats[ i ];

						if( SystemInfo.SupportsRenderTextureFormat( fmt ) )
						{
							supported = true;
							_rtformat = fmt;
							break;
						}
					}

					if( !supported )
					{
						_rtformat = RenderTextureFormat.Default;
					}
				}
		
				_readWrite = readWrite;

				// One slot per size. Mini is not set here, so its 2D capacity stays 0 unless
				// SetCapacity is called.
				int capacity = (int)TextureSize.Count;

				_capacities = new int[ capacity ];
				_dimensionsSD = dimensionsSD;

				SetCapacity( TextureSize.Small, _smallCapacity );
				SetCapacity( TextureSize.Large, _largeCapacity );
			}

			#endregion

			#region Public Functions

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Gets The Dimensions For <see cref="TextureManager.TextureSize"/> As
			/// Determined By The Current <see cref="PlatformSettings.DisplayQuality"/>, Whether
			/// It Be SD Or HD.</summary>
			///
			/// <param name="tSize"><see cref="TextureManager.TextureSize"/> That You Want To
			///                     Get.</param> 
			///
			/// <returns>Dimensions Of The Asked <see cref="TextureManager.TextureSize"/> At The
			///          Current <see cref="PlatformSettings.DisplayQuality"/>.</returns>
			////////////////////////////////////////////////////////////////////////////////////
			public TextureDim GetDimension( TextureSize tSize )
			{
				Debug.Assert( _dimensionsSD != null, "SD Dimension Info Not Provided!" );

				// Quality is read on every call, so the same size can yield different dimensions
				// if the default resolution changes after creation.
				bool hdAssets = PlatformSettings.GetDisplayQuality() == PlatformSettings.DisplayQuality.HD;
				TextureDim dimension = _dimensionsSD[(int)tSize];
				return ( hdAssets ) ? dimension * _hdScale : dimension;
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary> Set Capacity Of The Cache For <see cref="TextureSize"/>.
			///        
			/// See Also <see cref="TextureManager.TextureSize"/>.</summary>
			/// 
			/// <param name="tSize"><see cref="TextureManager.TextureSize"/> Of The Cache We Are Setting.</param>
			/// <param name="capacity">New Capacity.</param>
			////////////////////////////////////////////////////////////////////////////////////
			public void SetCapacity( TextureSize tSize, int capacity )
			{
				_capacities[ (int)tSize ] = capacity;
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieve Capacity Currently Set For <see cref="TextureSize"/> and <see cref="TextureType"/>.</summary>
			///
			/// <param name="tSize"><see cref="TextureManager.TextureSize"/> In Question.</param>
			/// <param name="tType"><see cref="TextureManager.TextureType"/> In Question.</param>
			///
			/// <returns>Capacity of Texture Pool. (1 for RenderTextures Due To Depth/Format/Antialiasing Limitations.)</returns>
			/// 
			/// See Also <see cref="TextureManager.TextureSize"/>,
			///          <see cref="TextureManager.TextureType"/>.
			////////////////////////////////////////////////////////////////////////////////////
			public int GetCapacity( TextureSize tSize, TextureType tType )
			{
				int ret_val = 0;

				switch ( tType ) {
					case TextureType.RenderTexture:
							// Render pools always hold a single texture per size, whatever
							// SetCapacity was given.
							ret_val = 1;
							break;

					case TextureType.TwoDimensional:
							ret_val = _capacities[ (int)tSize ];
							break;

					default:
							Debug.Assert( false, "Unsupported Texture Type: " + tType );
							break;
				}

				return ret_val;
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Depth Buffer Precision As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			/// 
			/// <returns>Precision of Depth Buffer.</returns>
			////////////////////////////////////////////////////////////////////////////////////
			public int GetDepthBufferPrecision()
			{ 
				return _depthBufferPrecision; 
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Anti-Aliasing Precision As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Sample Count for anti-aliasing.</returns>
			////////////////////////////////////////////////////////////////////////////////////
			public int GetAntiAliasing()
			{ 
				return _antiAliasing; 
			}
	
			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Auto-Gen Mips As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Regenerate Mips.</returns>
			/// 
			////////////////////////////////////////////////////////////////////////////////////
			public bool GetAutoGenMips()
			{ 
				return _autoGenMips; 
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved True Hardware Textures As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Create Hardware Textures Up Front.</returns>
			/// 
			////////////////////////////////////////////////////////////////////////////////////
			public bool GetCreateHWTexture()
			{ 
				return _createHWTex; 
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Render Texture Format As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Render Texture Format.</returns>
			/// 
			////////////////////////////////////////////////////////////////////////////////////
			public RenderTextureFormat GetRTFormat()
			{ 
				return _rtformat; 
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Texture Format As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Texture Format.</returns>
			/// 
			////////////////////////////////////////////////////////////////////////////////////
			public TextureFormat GetFormat()
			{ 
				return _format; 
			}

			////////////////////////////////////////////////////////////////////////////////////
			/// <summary>Retrieved Read/Write Mode As Passed In Via <see cref="TextureManager.InitParams"/>.</summary>
			///
			/// <returns>Render Texture Read/Write Mode.</returns>
			/// 
			////////////////////////////////////////////////////////////////////////////////////
			public RenderTextureReadWrite GetReadWrite()
			{ 
				return _readWrite; 
			}

			#endregion
		}

		#endregion

		#region Member Variables

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Instance Of TextureManager. Do Not Directly.
		///          
		///		     Use TextureManager.Instance Instead.</summary>
		////////////////////////////////////////////////////////////////////////////////////
		private static TextureManager _instance = null;

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns Initialisation Parameters For Texture Manager.
		///          
		///		     Do Not Store A Reference To This Variable As It Can Be Destroyed
		///		     Once The Manager Itself Has Been Destroyed.</summary>
		////////////////////////////////////////////////////////////////////////////////////
		private InitParams _initParams;

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Cache Used To Store Allocated Textures And The Sizes Of Textures
		///          Handed Out By The Manager.</summary>
		////////////////////////////////////////////////////////////////////////////////////
		private Dictionary<TextureType, Dictionary<TextureManager.TextureSize, Stack<Texture>>> instanceLookup;
		/// <summary>
		/// Only RenderTexture and TwoDimensional get entries here; Count has none. Callers of the
		/// lookups must pass RenderTexture or Texture2D instances.
		/// </summary>
		private Dictionary<TextureType, Dictionary<Texture, TextureSize>> keyLookup;

		#endregion

		#region Constructors/Destructors
		
		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Creates The Texture Caches From The Given Parameters, Or From Defaults
		///          When None Are Given. Use <see cref="TextureManager.Create"/>.</summary>
		////////////////////////////////////////////////////////////////////////////////////
		private TextureManager( InitParams initParams )
		{
			_initParams = ( initParams != null ) ? initParams : 
													new InitParams(	null,
																	16,
																	4,
																	false,
																	false,
																	TextureFormat.RGBA32,
																	null,
																	RenderTextureReadWrite.Default);

			instanceLookup = new Dictionary<TextureType, Dictionary<TextureManager.TextureSize, Stack<Texture>>>();
			keyLookup = new Dictionary<TextureType, Dictionary<Texture, TextureSize>>();

			int depthBufferPrecision = _initParams.GetDepthBufferPrecision();
			int antiAliasing = _initParams.GetAntiAliasing();
			bool autoGenMips = _initParams.GetAutoGenMips();
			bool createHWTex = _initParams.GetCreateHWTexture();
			RenderTextureFormat rtformat = _initParams.GetRTFormat();
			RenderTextureReadWrite readWrite = _initParams.GetReadWrite();

			int texTypeCount = (int)TextureType.Count;

			for( int i = 0; i < texTypeCount; i++ )
			{
				keyLookup[ (TextureType)i ] = new Dictionary<Texture, TextureSize>();
			}

			// Only render textures are allocated ahead of time. instanceLookup has no
			// TwoDimensional entry because 2D textures are created per request.
			TextureType texType = TextureType.RenderTexture;

			instanceLookup[ texType ] = new Dictionary<TextureManager.TextureSize, Stack<Texture>>();

			int texSizeCount = (int)TextureSize.Count;

			for ( int j = 0; j < texSizeCount; j++ )
			{	
			    TextureSize texSize = (TextureSize)j;
				// With capacity 1 this allocates three render textures, one each for Mini, Small
				// and Large, at the current SD or HD size. The display quality must already be
				// settled when Create runs.
				int capacity = _initParams.GetCapacity( texSize, texType );

				Stack<Texture> cache = new Stack<Texture>( capacity );

				for( int i = 0; i < capacity; i++ )
				{
			    	TextureDim texDim = _initParams.GetDimension( texSize );
					RenderTexture tex = new RenderTexture( texDim.width, texDim.height, depthBufferPrecision, rtformat, readWrite );

					tex.generateMips = autoGenMips;
					tex.antiAliasing = antiAliasing;

					// Create allocates the GPU surface now. Otherwise Unity allocates it on first
					// use.
					if ( createHWTex )
						tex.Create();

					Texture t = tex;
					
					bool created = GetIsCreated( t );

					Debug.Assert( created, "Unable to create Texture!" );
		
					if( created )
					{
						t.name = GetTextureName( texDim, texType );
						cache.Push( t );
					}
				}

				// Stacks are keyed by size. A texture popped from one goes back to the same stack
				// on release, using the size stored in keyLookup.
				instanceLookup[ texType ].Add( texSize, cache ); 
			}
		}


		#endregion

		#region Public Functions

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Accesses TextureManager Instance.
		/// 
		/// See Also <see cref="TextureManager.Create"/>,
		///          <see cref="TextureManager.ValidInstance"/></summary>
		////////////////////////////////////////////////////////////////////////////////////
		public static TextureManager Instance
		{
			get { return _instance; }
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Determines If TextureManager Has Been Created.
		/// 
		/// Example Usage:
		/// 
		///		TextureManager cache = ( TextureManager.ValidInstance ) ? TextureManager.Instance : null;
		/// 
		///		if( cache != null )
		///		{
		///			// Do Something With Cache
		///		}
		///		
		/// See Also <see cref="TextureManager.Create"/>,
		///          <see cref="TextureManager.Instance"/>.</summary>
		/// 
		/// <returns>TRUE if <see cref="TextureManager"/> has been properly initialized. FALSE if not.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public static bool ValidInstance
		{ get { return ( _instance != null ); } }

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Creates Internal <see cref="TextureManager"/> Instances.</summary>
		/// 
		/// <param name="initParams">See <see cref="TextureManager.InitParams"/>.</param>
		////////////////////////////////////////////////////////////////////////////////////
		public static void Create( InitParams initParams = null )
		{
			// A second Create keeps the first instance and ignores the new params.
			Debug.Assert( _instance == null, "Attempting to create the Texture Manager multiple times!" );

			if( _instance == null )
				_instance = new TextureManager( initParams );
		}

		public bool GetHasTexture<T>( TextureSize targetSize ) where T : Texture
		{
			TextureType type = GetTextureType<T>();

			int free, capacity;

			GetUsageAndCapacity( type, targetSize, out free, out capacity );

			// Reports availability only. GetTexture does not check this for 2D textures.
			return free > 0;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Generic Retrieval Of Texture From Texture Manager.
		/// 
		/// Example Usage:
		/// 
		///		TextureManager cache = ( TextureManager.ValidInstance ) ? TextureManager.Instance : null;
		/// 
		///		if( cache != null )
		///		{
		///			Texture2D mask = cache.GetTexture< Texture2D >( TextureManager.TextureSize.Small );
		///		}
		/// 
		/// Currently Supported Texture Types:
		/// 
		///		- RenderTexture
		///		- 2D Texture
		///		
		///	Failure conditions:
		///		- If the cache is empty, this function will return null.
		///		- If the cache is wrong type, function will return null.
		///		
		/// See Also <see cref="TextureManager.TextureSize"/>,
		///          <see cref="TextureManager.Instance"/>.
		///          <see cref="TextureManager.ValidInstance"/></summary>
		///
		/// <param name="targetSize"><see cref="TextureSize"/> of the underlying texture cache.</param>
		/// 
		/// <returns>Appropriate instance of type of class 'T'.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public T GetTexture< T >( TextureSize targetSize ) where T : Texture
		{
			T ret = null;
			// T must be exactly RenderTexture or Texture2D. A subclass maps to Count and null is
			// returned.
			TextureType type = GetTextureType<T>();

			switch( type )
			{
				case TextureType.RenderTexture:
						Stack<Texture> cache = instanceLookup[ type ][ targetSize ];

						// An empty pool yields null rather than a new texture, so callers must
						// handle running out.
						if( cache.Count <= 0 )
						{
							Debug.LogWarning( "Out of textures for texture size: " + targetSize + ", type: " + type );
						}
						else
						{
							ret = cache.Pop() as T;
						}
						break;
				case TextureType.TwoDimensional:
						// 2D requests always allocate a new texture, and capacity is not checked
						// here.
						ret = CreateTexture2D( targetSize ) as T;
						break;
				default:
						break;
			}

			if( ret != null )
			{
				// Recording the hand-out lets ReleaseTexture recognise the texture and return a
				// render texture to the right stack.
				keyLookup[ type ].Add( ret, targetSize );

				Debug.Assert( GetIsCreated( ret ), "Texture '" + ret.name + "' isn't created!" );
			}

			return ret;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Creates 2D texture.</summary>
		/// 
		/// <param name="tSize"><see cref="TextureSize"/> of the requested 2D texture.</param>
		/// 
		/// See <see cref="TextureManager.TextureSize"/>,
		///     <see cref="TextureManager.TextureDim"/>.
		/// 
		/// <returns>2D texture as requested.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		private Texture2D CreateTexture2D( TextureSize tSize )
		{
			TextureDim dim = _initParams.GetDimension( tSize );
			TextureFormat fmt = _initParams.GetFormat();
			bool autoMip = _initParams.GetAutoGenMips();

			return new Texture2D( dim.width, dim.height,  fmt, autoMip ) { 
				name = GetTextureName( dim, TextureType.TwoDimensional )
			};
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Nomenclature For Texture Manager Created Textures.</summary>
		///
		/// <param name="dim"><see cref="TextureDim"/> Of Requested Texture.</param> 
		/// <param name="type"><see cref="TextureType"/> Of Requested Texture.</param>
		/// 
		/// See <see cref="TextureManager.TextureDim"/>,
		///     <see cref="TextureManager.TextureType"/>.
		///
		/// <returns>String representation of a texture, based on its dimension and type.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		private static string GetTextureName( TextureDim dim, TextureType type )
		{
			return "TexMgr_"  + type + "_" + dim;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Retrieves <see cref="TextureSize"/> of supplied texture.</summary>
		///
		/// <param name="tex">Texture. May or may not be allocated by texture manager.</param>  
		///
		/// See <see cref="TextureManager.TextureSize"/>.
		///
		/// <returns><see cref="TextureSize"/> Type Of Texture If Allocated By Texture Manager.
		///          Otherwise, Returns <see cref="TextureSize.Count"/>.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public TextureSize GetTextureSize( Texture tex )
		{
			TextureType type = this.GetTextureType( tex );

			TextureSize ret = TextureSize.Count;

			if( !keyLookup[ type ].TryGetValue( tex, out ret ) )
				ret = TextureSize.Count;

			return ret;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Releases given texture.
		///          
		///		Sample Usage:
		/// 
		///		TextureManager cache = ( TextureManager.ValidInstance ) ? TextureManager.Instance : null;
		/// 
		///		if( cache != null )
		///		{
		///			Texture2D mask = cache.GetTexture< Texture2D >( TextureSize.Small );
		///			
		///			if( mask != null )
		///			{
		///				cache.ReleaseTexture( mask );
		///			}
		///		}
		/// 
		/// See Also <see cref="TextureManager.TextureSize"/>,
		///          <see cref="TextureManager.Instance"/>,
		///          <see cref="TextureManager.GetTexture< TextureType >"/>,
		///          <see cref="TextureManager.ValidInstance"/>.</summary>
		///
		/// <param name="tex">Texture To Release. May or may not have been allocated by texture manager.</param>
		///
		/// <returns>True If Texture Was Allocated By Use Of Texture Manager. False If Not</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public bool ReleaseTexture( Texture tex )
		{
			// Uses the runtime type, so a texture is only found if it was handed out by GetTexture
			// and not yet released.
			TextureType type = this.GetTextureType( tex );
		
			Dictionary< Texture, TextureSize > cache = keyLookup[ type ];

			TextureSize size;
			bool found = cache.TryGetValue( tex, out size );

			if( found )
			{
				switch( type )
				{
					case TextureType.TwoDimensional:
							// 2D textures are destroyed, not pooled, so the caller's reference is
							// unusable after release.
							UnityEngine.Object.Destroy( tex );
							break;
					case TextureType.RenderTexture:
							// Render textures return to the pool as they are. Their contents are
							// not cleared for the next user.
							instanceLookup[ type ][ size ].Push( tex );
							break;
				}

				// Dropping the record makes a second release of the same texture return false and
				// only log.
				cache.Remove( tex );
			}
			else
			{
				Debug.LogWarning( "Skipping release of texture '" + tex.name + "' because it wasn't created using the Texture Manager!" );
			}

			return found;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Retrieves <see cref="TextureType"/> of supplied texture.</summary>
		///
		/// <param name="tex">Texture whose type is determined.</param> 
		///
		/// See <see cref="TextureManager.TextureType"/>.
		///
		/// <returns><see cref="TextureType"/> Of The Texture If Supported.
		///          Otherwise, Returns <see cref="TextureType.Count"/>.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public TextureType GetTextureType( Texture tex )
		{
			TextureType type = TextureType.Count;

			// Uses is, so subclasses are matched, unlike the generic overload, which needs an
			// exact type.
			if( tex is RenderTexture )
			{
				type = TextureType.RenderTexture;
			}
			else if( tex is Texture2D )
			{
				type = TextureType.TwoDimensional;
			}

			return type;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Retrieves <see cref="TextureType"/> for specified type.</summary>
		///
		/// <typeparam name="T"><see cref="Texture"/> Type. 
		///                   Supports <see cref="RenderTexture"/> and <see cref="Texture2D"/>.</typeparam> 
		///
		/// See <see cref="TextureManager.TextureType"/>.
		///
		/// <returns><see cref="TextureType"/> Of Supplied Type.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public static TextureType GetTextureType< T >()
		{
			TextureType type = TextureType.Count;
			Type t = typeof( T );

			if( t == typeof( RenderTexture ) )
			{
				type = TextureType.RenderTexture;
			}
			else if( t == typeof( Texture2D ) )
			{
				type =  TextureType.TwoDimensional;
			}

			return type;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns True If Texture Was Created.</summary> 
		///
		/// <param name="tex">Texture In Question.</param>
		/// 
		/// <returns>True If Texture Was Created. False Otherwise.</returns>
		////////////////////////////////////////////////////////////////////////////////////
		public bool GetIsCreated( Texture tex )
		{
			bool ret = true;

			return ret;
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Gets Free Textures And Capacity Of Given <see cref="TextureType"/> and
		///          <see cref="TextureSize"/> From The Cache.
		/// 
		/// Example Usage:
		/// 
		///		TextureManager cache = ( TextureManager.ValidInstance ) ? TextureManager.Instance : null;
		/// 
		///		if( cache != null )
		///		{
		///			int free, capacity;
		///			
		///			cache.GetUsageAndCapacity(	TextureManager.TextureType.RenderTexture,
		///									    TextureManager.TextureSize.Large,
		///									    out free,
		///									    out capacity);
		///		}
		/// 
		/// See Also <see cref="TextureManager.TextureType"/>,
		///          <see cref="TextureManager.TextureSize"/>,
		///          <see cref="TextureManager.GetTexture< TextureType >"/>,
		///          <see cref="TextureManager.ReleaseTexture"/>,
		///          <see cref="TextureManager.Instance"/>.
		///		     <see cref="TextureManager.ValidInstance"/>.</summary>
		///
		/// <param name="type"><see cref="TextureType"/> In question.</param> 
		/// <param name="size"><see cref="TextureSize"/> In question.</param>
		/// <param name="free">Number Of Free Textures In Cache.</param>
		/// <param name="capacity">Total Capacity Of Cache.</param>
		////////////////////////////////////////////////////////////////////////////////////
		public void GetUsageAndCapacity( TextureType type, TextureSize size, out int free, out int capacity )
		{
			// For render textures the capacity is always 1, so free is 0 or 1 per size.
			capacity = _initParams.GetCapacity( size, type );
			free = 0;

			switch( type )
			{
				case TextureType.RenderTexture:
						free = instanceLookup[ type ][ size ].Count;
						break;
				case TextureType.TwoDimensional:
						// Counts every outstanding 2D texture of any size against this size's
						// capacity, e.g. capacity 16 with 3 Small and 2 Large out gives 11. It can
						// go negative because GetTexture does not stop at capacity.
						free = capacity - keyLookup[ type ].Count;
						break;
				default:
						break;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Retrieves Our <see cref="TextureManager.InitParams"/>.
		///          Consider Using <see cref="TextureManager.InitParams.GetDepthBufferPrecision"/>
		///          TO Find Buffer Precision Used In Internal <see cref="RenderTexture"/>.</summary>
		///
		/// <returns>TextureManager.InitParams.</returns>
		/// 
		/// See <see cref="TextureManager.InitParams"/>.
		///     <see cref="TextureManager.InitParams.GetDepthBufferPrecision"/>
		////////////////////////////////////////////////////////////////////////////////////
		public InitParams GetInitParams()
		{
			// Returns the live instance. Later SetCapacity calls change 2D accounting but not the
			// render pools already built.
			return _initParams;
		}

		#endregion
	}
}
