/*
 * Holds positional random-sampling parameters read from tuning JSON and draws values with them
 * through extension methods on hhRandom. GaussianParams and SteppedRange are plain lists. They are
 * read from JSON arrays by JsonDeserializer.DeserializeListType, or filled from their nested
 * object form through the constructor, and their properties then index fixed slots. RandomRange<T>
 * reads a {min, max} object instead. Gaussian and Range take the list forms and turn one draw into
 * a clamped or stepped value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace SportsData.RandomExtensions { 

    /// <summary>
    /// Slots are mu, sigma, min and max in that order, e.g. [10, 2, 5, 12]. min and max may be left
    /// off.
    /// </summary>
    public class GaussianParams : List<float> {

        [JsonObject]
        public class SwrveParams {
            public float Mu;
            public float Sigma;
            public float Min;
            public float Max;
        }

        public GaussianParams(){}

        public GaussianParams( SwrveParams swrveParams ) {
            Add( swrveParams.Mu );
            Add( swrveParams.Sigma );
            Add( swrveParams.Min );
            Add( swrveParams.Max );
        }

        enum ParamOrder
        {
            _mu,
            _sigma,
            _min,
            _max
        }

        /// <summary>
        /// Returns null for a slot past the end of the list, which is how the optional bounds are
        /// detected.
        /// </summary>
        float? getValue( ParamOrder i ){
            float? value = null;
            if ( Count > (int)i ){
                value = this[ (int)i ];                
            }
            return value;
        }

        /// <summary>
        /// mu and sigma have no fallback, so a list with fewer than two entries throws
        /// ArgumentOutOfRangeException here.
        /// </summary>
        public float mu { get { return this[ (int)ParamOrder._mu ]; } private set{} }
        public float sigma { get { return this[ (int)ParamOrder._sigma ]; } private set{} }
        
        // Optional params
        public float? min { get { return getValue( ParamOrder._min ); } private set{} }
        public float? max { get { return getValue( ParamOrder._max ); } private set{} }

        public static GaussianParams ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {

            // float is primitive, so each array element is converted from the token's Double by
            // ConvertValue.
            return JsonDeserializer.DeserializeListType<GaussianParams, float>( reader, objectType, existingValue, serializer );
        }
    }

    public class SteppedRange : List<int> {

        [JsonObject]
        public class SwrveParams {
            public int Low;
            public int High;
            public int Step;
        }

        public SteppedRange() {}        

        public SteppedRange( SwrveParams swrveParams ) {
            Add( swrveParams.Low );
            Add( swrveParams.High );
            Add( swrveParams.Step );
        }

        enum ParamOrder
        {
            _low,
            _high,
            _step
        }

        int getStepValue( ParamOrder i ) {
            // The step falls back to 1 when only low and high are given.
            return Count > (int)i ? this[ (int)i ] : 1;
        }

        public int low { get { return this[ (int)ParamOrder._low ]; } private set{} }
        public int high { get { return this[ (int)ParamOrder._high ]; } private set{} }
        public int step { get { return getStepValue( ParamOrder._step ); } private set {} }

        public static SteppedRange ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {

            return JsonDeserializer.DeserializeListType<SteppedRange, int>( reader, objectType, existingValue, serializer );
        }
    }

    public class RandomRange<T> {
        public T min;
        public T max;

        /// <summary>
        /// Keys missing from the object leave default(T). Unknown keys are skipped together with
        /// their values.
        /// </summary>
        public static RandomRange<T> ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {

            RandomRange<T> gaussian = new RandomRange<T>();

            while( reader.Read() ) {

                if ( reader.TokenType == JsonToken.PropertyName ) {

                    switch( reader.Value.ToString() ) {

                        case "min": gaussian.min = JsonDeserializer.DeserializeValue<T>( reader ); break;
                        case "max": gaussian.max = JsonDeserializer.DeserializeValue<T>( reader ); break;

                        default: reader.Skip(); break; // unknown property name
                    }
                }
                else if ( reader.TokenType == JsonToken.EndObject ) {

                    break;

                }
            }

            return gaussian;
        }
    }

    public static class RandomExtensions {


        public static double Gaussian( this hhRandom r, GaussianParams p ) {

            // sample around mu, then clamp to the optional bounds
            double val = r.NextGauss( p.mu, p.sigma );
            // Clamps are applied min first, then max. With mu 10, sigma 2 and bounds 5 and 12, a
            // draw of 13.4 becomes 12 and a draw of 3 becomes 5.
            val = p.min != null ? Math.Max( p.min.Value, val ) : val;
            val = p.max != null ? Math.Min( p.max.Value, val ) : val;

            return val;
        }

        public static int Range( this hhRandom r, SteppedRange range ) {
            int v = r.Next( range.low, range.high + 1 );
            // Snaps v down onto the grid low + k * step. With low 10, step 5 and v 17, (17 - 10) %
            // 5 is 2, giving 15. A step of 0 throws DivideByZeroException.
            v -= ( v - range.low ) % range.step;
            return v;
        }
    }
}
