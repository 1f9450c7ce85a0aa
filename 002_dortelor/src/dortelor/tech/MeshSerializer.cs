/*
 * Packs a mesh's arrays into a compact byte layout and unpacks them again. The layout is a 10-byte
 * header of five 16-bit values (version, vertex count, triangle count, bind pose count, format
 * flags), followed by one section per present array in a fixed order. Positions, UV sets, bind
 * poses and bone weights are quantized to 16 bits against float bounds written just before each
 * section, while normals, tangents and colors take one byte per component centered on 128. For
 * writing, CalculateSizeInBytes sizes the buffer and WriteMesh fills it, deriving the flags
 * through CalculateFormat. For reading, ReadHeader validates the header and hands back the counts
 * and the BinaryRW it read from. ReadMesh then continues from that BinaryRW into arrays already
 * sized from those counts, consuming sections in exactly the order WriteMesh emitted them.
 */
using UnityEngine;
using System;
using System.IO;

//
// This class serializes meshes to nicely packed byte arrays
// and can read them back.
//


namespace dortelor.tech
{
    /// <summary>
    /// All members are static and share no mutable state. The bound-size constants must match the
    /// floats the Write helpers emit: six for positions, four per UV set, and two each for bind
    /// poses and bone weights. Otherwise CalculateSizeInBytes disagrees with what WriteMesh writes.
    /// </summary>
    public static class MeshSerializer
    {
        //
        // Definitions for serializing
        // 

        public const ushort VersionNumber = 4;

        /*! Maximum value for an unsigned 16-bit integer. */
        private const float _kMaxUInt16 = 65535.0f;

        /*! Maximum value for an unsigned 8-bit integer. */
        private const float _kMaxUInt8 = 255.0f;

        /*! Maximum value for an unsigned 8-bit integer, divided by 2 and rounded up. */
        private const float _kMaxUint8Div2 = 128.0f;

        /*! Maximum value for an unsigned 8-bit integer, divided by 2 and rounded down. */
        private const float _kMaxUint8Div2Minus1 = 127.0f;

        /*! Epsilon for floating point comparisons. */
        private const float _kEps = 0.001f;

        /*! Epsiolon for 2D floating-point vector components. */
        private static readonly Vector2 _kVector2Eps = new Vector2(_kEps, _kEps);

        /*! Epsilon for 3D floating-point vector components. */
        private static readonly Vector3 _kVector3Eps = new Vector3(_kEps, _kEps, _kEps);

        /*! Header size, in bytes. */
        private const uint _kHeaderSize = 10;

        /*! Vertex bounds size, in bytes. */
        private const uint _kVertexBoundSize = 24;

        /*! UV bounds size, in bytes. */
        private const uint _kUVBoundSize = 16;

        /*! Bind pose bounds size, in bytes. */
        private const uint _kBindPoseBoundSize = 8;

        /*! Bone weight bounds size, in bytes. */
        private const uint _kBoneWeightBoundSize = 8;

        /*! Number of components in a transformation matrix. */
        private const int _kMatrixLength = 16;

        /*! The maximum amount of vertices that can be serialized. */
        public const ushort kMaxVertCount = 64000;

        /*! The maximum amount of triangles that can be serialized. */
        public const ushort kMaxTriCount = 64000;

        /*! The maximum amount of bind poses that can be serialized. */
        public const ushort kMaxBindPoseCount = 64000;

        // Format specifies what data is saved, in addition to the default
        // data which is always saved
        [FlagsAttribute]
        public enum Format : int
        {
            None        = 0,
            /// <summary>
            /// Default is mandatory: CalculateFormat sets it whenever vertices and triangles exist,
            /// and ReadHeader rejects any header lacking this bit.
            /// </summary>
            Default     = 1 << 0,
            Normals     = 1 << 1,
            Tangents    = 1 << 2,
            UVs         = 1 << 3,
            UV1s        = 1 << 4,
            UV2s        = 1 << 5,
            Colors      = 1 << 6,
            BindPoses   = 1 << 7,
            BoneWeights = 1 << 8,

            /// <summary>
            /// All equals 511, and ReadHeader treats any flag value above it as an unknown format
            /// and fails.
            /// </summary>
            All = Default | Normals | Tangents | UVs | UV1s | UV2s | Colors | BindPoses | BoneWeights
        }


        /// <summary>
        /// Plain container for the arrays that WriteMesh reads from and ReadMesh fills in place.
        /// Any array may be null: a null array contributes no section when written and is not
        /// touched when read.
        /// </summary>
        public class LightweightMesh
        {
            /// <summary>
            /// Gates WriteContentToFile; while false, that method opens no file and writes nothing.
            /// </summary>
            private static readonly bool _dbg = false;

            /// <summary>
            /// Leaves every array null and the stored bind pose count at zero, so BindPoseCount
            /// reports 0 until bindPoses is assigned.
            /// </summary>
            public LightweightMesh()
            {
                vertices = null;
                normals  = null;
                tangents = null;
                uv       = null;
                uv1      = null;
                uv2      = null;
                colors   = null;
                bindPoses  = null;
                boneWeights = null;
                triangles = null;

                _bindPoseCount = 0;
            }

            /// <summary>
            /// Stores a bind pose count without allocating bindPoses, so BindPoseCount can report
            /// it while the array is still null; once bindPoses is set, its length overrides this
            /// value.
            /// </summary>
            public LightweightMesh(int bindPoseCount)
            {
                vertices = null;
                normals  = null;
                tangents = null;
                uv       = null;
                uv1      = null;
                uv2      = null;
                colors   = null;
                bindPoses = null;
                boneWeights = null;
                triangles = null;

                _bindPoseCount = bindPoseCount;
            }

            public Vector3[]   vertices;
            public Vector3[]   normals;
            public Vector4[]   tangents;
            public Vector2[]   uv;
            public Vector2[]   uv1;
            public Vector2[]   uv2;
            public Color[]     colors;
            public Matrix4x4[] bindPoses;
            public BoneWeight[] boneWeights;
            public int[]       triangles;

            /// <summary>
            /// Only consulted by BindPoseCount while bindPoses is null.
            /// </summary>
            private int _bindPoseCount;

            public int BindPoseCount
            {
                get
                {
                    // The array length wins over the stored count: a mesh built with
                    // LightweightMesh(5) whose bindPoses is later set to a 3-element array reports
                    // 3. WriteMesh writes this value into the header.
                    if (bindPoses != null)
                        return bindPoses.Length;
                    else
                        return _bindPoseCount;
                }
            }

            /// <summary>
            /// Dumps the counts, the computed format and every element as comma-separated text, one
            /// value per line. saveTangents is passed through to CalculateFormat so the printed
            /// flags match what WriteMesh would write.
            /// </summary>
            public void WriteContentToFile(string fileName, bool saveTangents)
            {
                if (_dbg)
                {
                    using (StreamWriter outfile = new StreamWriter(fileName))
                    {
                        if (vertices != null)
                            outfile.WriteLine("Vert Count: " + vertices.Length);
                        if (normals != null)
                            outfile.WriteLine("Normal Count: " + normals.Length);
                        if (tangents != null)
                            outfile.WriteLine("Tangent Count: " + tangents.Length);
                        if (uv != null)
                            outfile.WriteLine("UV Count: " + uv.Length);
                        if (uv1 != null)
                            outfile.WriteLine("UV1 Count: " + uv1.Length);
                        if (uv2 != null)
                            outfile.WriteLine("UV2 Count: " + uv2.Length);
                        if (colors != null)
                            outfile.WriteLine("Color Count: " + colors.Length);

                        // Printed without a null check because BindPoseCount falls back to the
                        // stored count when bindPoses is null.
                        outfile.WriteLine("Bind Pose Count: " + BindPoseCount);

                        if (boneWeights != null)
                            outfile.WriteLine( "Bone Weight Count: " + boneWeights.Length );
                        if (triangles != null)
                            outfile.WriteLine("Triangle Count: " + triangles.Length);

                        // Flags enums format as a comma-separated list of set members, for example
                        // "Default, Normals, UVs".
                        outfile.WriteLine("Format: " + CalculateFormat(this, saveTangents));

                        if (vertices != null)
                        {
                            outfile.WriteLine("Vertices:");
                            foreach (var vert in vertices)
                                outfile.WriteLine(vert.x + "," + vert.y + "," + vert.z);
                        }

                        if (normals != null)
                        {
                            outfile.WriteLine("Normals:");
                            foreach (var normal in normals)
                                outfile.WriteLine(normal.x + "," + normal.y + "," + normal.z);
                        }

                        if (tangents != null)
                        {
                            outfile.WriteLine("Tangents:");
                            foreach (var tangent in tangents)
                                outfile.WriteLine(tangent.x + "," + tangent.y + "," + tangent.z + "," + tangent.w);
                        }

                        if (uv != null)
                        {
                            outfile.WriteLine("UVs:");
                            foreach (Vector2 v in uv)
                                outfile.WriteLine(v.x + "," + v.y);
                        }

                        if (uv1 != null)
                        {
                            outfile.WriteLine("UV1s:");
                            foreach (Vector2 v in uv1)
                                outfile.WriteLine(v.x + "," + v.y);
                        }

                        if (uv2 != null)
                        {
                            outfile.WriteLine("UV2s:");
                            foreach (Vector2 v in uv2)
                                outfile.WriteLine(v.x + "," + v.y);
                        }

                        if (colors != null)
                        {
                            outfile.WriteLine("Colors:");
                            foreach(Color color in colors)
                                outfile.WriteLine(color.r + "," + color.g + "," + color.b + "," + color.a);
                        }

                        if (bindPoses != null)
                        {
                            outfile.WriteLine("Bind Poses:");
                            foreach(Matrix4x4 m in bindPoses)
                            {
                                // Each matrix is printed as 16 lines through the single-index
                                // indexer, the same indexing the bind pose reader and writer use.
                                for (int i = 0; i < _kMatrixLength; i++)
                                {
                                    outfile.WriteLine("m[" + i + "] = " + m[i]);
                                }
                            }
                        }

                        if (boneWeights != null)
                        {
                            outfile.WriteLine("Bone Weights:");
                            foreach (BoneWeight boneWeight in boneWeights)
                                outfile.WriteLine(boneWeight.boneIndex0 + ","
                                    + boneWeight.boneIndex1 + ","
                                    + boneWeight.boneIndex2 + ","
                                    + boneWeight.boneIndex3 + ","
                                    + boneWeight.weight0 + ","
                                    + boneWeight.weight1 + ","
                                    + boneWeight.weight2 + ","
                                    + boneWeight.weight3 );
                        }

                        if (triangles != null)
                        {
                            outfile.WriteLine("Triangles:");
                            foreach (int tri in triangles)
                                outfile.WriteLine(tri);
                        }
                    }
                }
            }
        }

        //
        // Static functions
        // 

        public static bool ReadHeader(byte[] bytes, out BinaryRW buf, out ushort vertCount, out ushort triCount, out ushort bindPoseCount, out Format format)
        {
            // Returns true only when the array holds a full header, the version matches, each
            // count is within its maximum, and the flags include Default without exceeding All.
            // When the array is too short, every out value stays at its zero default and buf stays
            // null. Otherwise the out values hold what was read, even if validation fails.
            bool retVal = false;

            ushort versionNumber = 0;
            buf            = null;
            vertCount      = 0;
            triCount       = 0;
            bindPoseCount  = 0;
            format         = Format.None;

            // A null array or one shorter than 10 bytes returns false without reading anything.
            if (bytes != null && bytes.Length >= _kHeaderSize)
            {
                buf = new BinaryRW(bytes);

                // Field order must match the five header writes in WriteMesh.
                versionNumber = buf.ReadUInt16();
                vertCount     = buf.ReadUInt16();
                triCount      = buf.ReadUInt16();
                bindPoseCount = buf.ReadUInt16();
                // The flags occupy 16 bits in the bytes even though the enum is int-based; for
                // example, 11 decodes to Default | Normals | UVs.
                format        = (Format)buf.ReadUInt16();
                
                // A version mismatch is logged here and also makes the result false below; the
                // counts and format still come back through the out parameters.
                if (versionNumber != VersionNumber)
                {
                    Debug.Log("ReadHeader: Expected v" + VersionNumber + ", received v" + versionNumber);
                }

                // Valid format means that we know more or less what to do
                retVal =  versionNumber == VersionNumber  &&
                          vertCount <= kMaxVertCount &&
                          triCount <= kMaxTriCount &&
                          bindPoseCount <= kMaxBindPoseCount &&
                          format >= Format.Default &&
                          (format & Format.Default) > 0 &&
                          format <= Format.All;
            }

            // On success, ReadMesh expects buf to continue from this position. It also expects
            // arrays sized from these counts: vertCount elements per vertex array, triCount * 3
            // triangle indices and bindPoseCount matrices.
            return retVal;
        }

        /// <summary>
        /// Sums the 10-byte header and the per-section sizes that WriteMesh uses; a null mesh, or
        /// one with every array null, yields 0. Example: 100 vertices, 100 normals and 150 triangle
        /// indices give 24 + 600 for positions, 300 for normals and 300 for indices, plus the
        /// header, 1234 bytes.
        /// </summary>
        public static uint CalculateSizeInBytes(LightweightMesh mesh, bool saveTangents)
        {
            uint sizeInBytes = 0;

            if (mesh != null)
            {
                if (mesh.vertices != null)
                {
                    // Six bound floats plus three 16-bit values per vertex.
                    sizeInBytes += _kVertexBoundSize + (uint)mesh.vertices.Length * 3 * sizeof(ushort);
                }
                if (mesh.normals != null)
                {
                    // - normals are stored as bytes since below-perception loss can occur
                    sizeInBytes += (uint)mesh.normals.Length * 3 * sizeof(byte);
                }
                if (mesh.tangents != null)
                {
                    // Four bytes per tangent, for x, y, z and w.
                    sizeInBytes += (uint)mesh.tangents.Length * 4 * sizeof(byte);
                }
                if (mesh.uv != null)
                {
                    sizeInBytes += _kUVBoundSize + (uint)mesh.uv.Length * 2 * sizeof(ushort);
                }
                if (mesh.uv1 != null)
                {
                    sizeInBytes += _kUVBoundSize + (uint)mesh.uv1.Length * 2 * sizeof(ushort);
                }
                if (mesh.uv2 != null)
                {
                    sizeInBytes += _kUVBoundSize + (uint)mesh.uv2.Length * 2 * sizeof(ushort);
                }
                if (mesh.colors != null)
                {
                    sizeInBytes += (uint)mesh.colors.Length * 4 * sizeof(byte);
                }
                if (mesh.bindPoses != null)
                {
                    // Two shared bound floats plus sixteen 16-bit components per matrix; for
                    // example, 20 bind poses take 8 + 20 * 32 = 648 bytes.
                    sizeInBytes += _kBindPoseBoundSize + (uint)mesh.bindPoses.Length * _kMatrixLength * sizeof(ushort);
                }
                if (mesh.boneWeights != null)
                {
                    // Each bone weight takes four 16-bit weights and four 32-bit bone indices, 24
                    // bytes, after the two shared bound floats.
                    sizeInBytes += _kBoneWeightBoundSize + (uint)mesh.boneWeights.Length * (4 * sizeof(ushort) + 4 * sizeof(int));
                }
                if (mesh.triangles != null)
                {
                    // triangles holds indices, three per triangle, each stored as 16 bits.
                    sizeInBytes += (uint)mesh.triangles.Length * 1 * sizeof(ushort);
                }

                // The header is added only when some section contributed, so a mesh with every
                // array null reports 0.
                if (sizeInBytes > 0)
                {
                    sizeInBytes += _kHeaderSize;
                }
            }

            return sizeInBytes;
        }


        /// <summary>
        /// Fills the mesh's preallocated arrays from buf in the order WriteMesh wrote them:
        /// positions, normals, tangents, the three UV sets, colors, bind poses, bone weights, then
        /// indices. Returns false without reading when mesh, buf, vertices or triangles is null,
        /// and true otherwise.
        /// </summary>
        public static bool ReadMesh(BinaryRW buf, Format format, LightweightMesh mesh)
        {
            bool retVal = false;

            // Each array must already have the length that was written, because the helpers decode
            // exactly arr.Length elements. When a flag is set, the matching array must be
            // non-null: a skipped section would leave every later section reading from the wrong
            // offset.
            if (mesh != null && buf != null && mesh.vertices != null && mesh.triangles != null)
            {
                // Integer division drops any remainder, so a triangles array whose length is not a
                // multiple of 3 leaves its last one or two entries untouched.
                ushort triCount = (ushort)(mesh.triangles.Length / 3);

                
                // Positions are always read; with zero vertices the helper reads nothing, not even
                // the bounds, matching the writer.
                ReadVector3Array16Bit(mesh.vertices, buf);

                
                // Each optional section is read only when its flag is set, mirroring WriteMesh,
                // which emits a section exactly when CalculateFormat sets its flag.
                if ((format & Format.Normals) != 0)
                {
                    if (mesh.normals != null)
                    {
                        ReadVector3ArrayBytes(mesh.normals, buf);
                    }
                }

                if ((format & Format.Tangents) != 0)
                {
                    if (mesh.tangents != null)
                    {
                        ReadVector4ArrayBytes(mesh.tangents, buf);
                    }
                }

                if ((format & Format.UVs) != 0)
                {
                    if (mesh.uv != null)
                    {
                        ReadVector2Array16bit(mesh.uv, buf);
                    }
                }

                if ((format & Format.UV1s) != 0)
                {
                    if (mesh.uv1 != null)
                    {
                        ReadVector2Array16bit(mesh.uv1, buf);
                    }
                }


                if ((format & Format.UV2s) != 0)
                {
                    if (mesh.uv2 != null)
                    {
                        ReadVector2Array16bit(mesh.uv2, buf);
                    }
                }


                if ((format & Format.Colors) != 0)
                {
                    if (mesh.colors != null)
                    {
                        ReadColorArrayBytes(mesh.colors, buf);
                    }
                }


                // Bind poses and bone weights each start with one pair of bound floats shared by
                // all of their values.
                if ( (format & Format.BindPoses) != 0 )
                {
                    if (mesh.bindPoses != null)
                    {
                        ReadMatrix4x4Array16bit(mesh.bindPoses, buf);
                    }
                }

                if ((format & Format.BoneWeights) != 0)
                {
                    if (mesh.boneWeights != null)
                    {
                        ReadBoneWeightArray16bit(mesh.boneWeights, buf);
                    }
                }

                // Triangles
                for (int i = 0; i < triCount; ++i)
                {
                    // Indices come back as unsigned 16-bit values, 0 to 65535.
                    mesh.triangles[i * 3]     = buf.ReadUInt16();
                    mesh.triangles[i * 3 + 1] = buf.ReadUInt16();
                    mesh.triangles[i * 3 + 2] = buf.ReadUInt16();
                }

                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Serializes the mesh into bytes, which must be at least CalculateSizeInBytes long.
        /// vertices and triangles must be non-null because their lengths are read unconditionally.
        /// The counts are narrowed to 16 bits, so they must stay within the kMax limits that
        /// ReadHeader checks.
        /// </summary>
        public static void WriteMesh(LightweightMesh mesh, byte[] bytes, bool saveTangents)
        {
            // Computed first so the header flags agree with the sections written below;
            // saveTangents must be the same value here and at the tangent check.
            Format format = CalculateFormat(mesh, saveTangents);
            BinaryRW buf = new BinaryRW(bytes);

            ushort vertCount              = (ushort) mesh.vertices.Length;
            // triangles holds three indices per triangle, so 300 indices give a header count of
            // 100.
            ushort triCount               = (ushort)(mesh.triangles.Length / 3);
            ushort bindPoseCount          = (ushort) mesh.BindPoseCount;
            
            // Header
            buf.Write(VersionNumber);
            // After the version come the vertex, triangle and bind pose counts, then the flags, in
            // the order ReadHeader reads them.
            buf.Write(vertCount);
            buf.Write(triCount);
            buf.Write(bindPoseCount);
            // The flags fit in 16 bits because All is 511.
            buf.Write((ushort) format);

            // Sections follow in the fixed order ReadMesh expects. Each helper writes nothing for
            // a null or empty array, so only sections whose flag is set appear in the bytes.
            WriteVector3Array16bit( mesh.vertices, buf );
            WriteVector3ArrayBytes( mesh.normals, buf );
            // Tangents are skipped entirely unless requested, matching CalculateFormat, which then
            // leaves the Tangents flag clear.
            if (saveTangents)
            {
                WriteVector4ArrayBytes( mesh.tangents, buf );
            }
            WriteVector2Array16bit(mesh.uv, buf);
            WriteVector2Array16bit(mesh.uv1, buf);
            WriteVector2Array16bit(mesh.uv2, buf);
            WriteColorArrayBytes(mesh.colors, buf);
            // Bind poses and bone weights come last before the indices, each preceded by its own
            // two bound floats.
            WriteMatrix4x4Array16bit(mesh.bindPoses, buf);
            WriteBoneWeightArray16bit(mesh.boneWeights, buf);


            // Write out the triangles
            foreach (int tri in mesh.triangles)
            {
                // The int is reinterpreted through uint and narrowed to its low 16 bits, so every
                // index must be below 65536 to come back unchanged.
                ushort val = (ushort)(uint)tri;
                buf.Write(val);
            }
            
            buf.Close();
        }
        //
        // Serialization Helpers
        // 


        private static Format CalculateFormat( LightweightMesh mesh, bool saveTangents )
        {
            // Derives the header flags from which arrays are present and non-empty. Returns None
            // when vertices or triangles is null, which ReadHeader would reject.
            Format format = Format.None;

            if (mesh.vertices != null && mesh.triangles != null)
            {
                // Default marks the always-written positions and indices, even when those arrays
                // are empty.
                format = Format.Default;

                // An empty array leaves its flag clear, and its writer emits nothing for it, so
                // header and body stay consistent.
                if (mesh.normals != null && mesh.normals.Length > 0)
                {
                    format |= Format.Normals;
                }

                // Tangents need both the caller's request and a non-empty array.
                if (saveTangents && mesh.tangents != null && mesh.tangents.Length > 0)
                {
                    format |= Format.Tangents;
                }

                if (mesh.uv != null && mesh.uv.Length > 0)
                {
                    format |= Format.UVs;
                }

                if (mesh.uv1 != null && mesh.uv1.Length > 0)
                {
                    format |= Format.UV1s;
                }

                if (mesh.uv2 != null && mesh.uv2.Length > 0)
                {
                    format |= Format.UV2s;
                }

                if (mesh.colors != null && mesh.colors.Length > 0)
                {
                    format |= Format.Colors;
                }

                if (mesh.bindPoses != null && mesh.bindPoses.Length > 0)
                {
                    format |= Format.BindPoses;
                }

                if (mesh.boneWeights != null && mesh.boneWeights.Length > 0)
                {
                    format |= Format.BoneWeights;
                }
            }

            // Example: vertices, triangles, normals and uv present gives Default | Normals | UVs,
            // value 11.
            return format;
        }
        
        /// <summary>
        /// Inverse of WriteVector3Array16bit. Reads six bound floats in the order min x, max x, min
        /// y, max y, min z, max z, then rebuilds each component as packed / 65535 * span + min.
        /// Reads nothing when arr is empty, since the writer emitted no bounds then.
        /// </summary>
        private static void ReadVector3Array16Bit(Vector3[] arr, BinaryRW buf)
        {
            if ( arr != null && buf != null )
            {
                int count = arr.Length;

                if (count > 0)
                {
                    Vector3 min = new Vector3(),
                            max = new Vector3();

                    min.x = buf.ReadSingle();
                    max.x = buf.ReadSingle();
                    min.y = buf.ReadSingle();
                    max.y = buf.ReadSingle();
                    min.z = buf.ReadSingle();
                    max.z = buf.ReadSingle();

                    // Spans are recomputed from the stored bounds exactly as the writer computed
                    // them, so a packed 0 returns min and 65535 returns max.
                    float xSpan = max.x - min.x;
                    float ySpan = max.y - min.y;
                    float zSpan = max.z - min.z;

                    for (int i = 0; i < count; i++)
                    {
                        ushort packedX = buf.ReadUInt16();
                        ushort packedY = buf.ReadUInt16();
                        ushort packedZ = buf.ReadUInt16();
                        // Example: bounds -1 and 3 with packed 32767 give 32767 / 65535 * 4 - 1,
                        // about 0.99994.
                        float x = packedX / _kMaxUInt16 * xSpan + min.x;
                        float y = packedY / _kMaxUInt16 * ySpan + min.y;
                        float z = packedZ / _kMaxUInt16 * zSpan + min.z;

                        // Set changes the element in place because an array element of struct type
                        // is a variable, not a copy.
                        arr[i].Set(x, y, z);
                    }
                }
            }
        }


        /// <summary>
        /// Decodes three bytes per vector as (b - 128) / 127, so byte 1 maps to -1, 128 to 0 and
        /// 255 to 1. There is no null check here; ReadMesh checks the array before calling.
        /// </summary>
        private static void ReadVector3ArrayBytes(Vector3[] arr, BinaryRW buf)
        {
            int count = arr.Length;

            for (int i = 0; i < count; ++i)
            {
                byte packedX = buf.ReadByte();
                byte packedY = buf.ReadByte();
                byte packedZ = buf.ReadByte();
                float x = ((float)packedX - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                float y = ((float)packedY - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                float z = ((float)packedZ - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;

                arr[i].Set(x, y, z);
            }
        }

        /// <summary>
        /// Same byte decoding as the normals, with four components per element; w values of -1 and
        /// 1 come back from bytes 1 and 255.
        /// </summary>
        private static void ReadVector4ArrayBytes(Vector4[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                int count = arr.Length;

                for (int i = 0; i < count; ++i)
                {
                    byte packedX = buf.ReadByte();
                    byte packedY = buf.ReadByte();
                    byte packedZ = buf.ReadByte();
                    byte packedW = buf.ReadByte();
                    float x = ((float)packedX - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    float y = ((float)packedY - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    float z = ((float)packedZ - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    float w = ((float)packedW - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;

                    arr[i].Set(x, y, z, w);
                }
            }
        }


        /// <summary>
        /// Colors use the signed byte encoding as well. A channel of 0 is stored as 128 and 1 as
        /// 255, so channels in the usual 0 to 1 range use only bytes 128 to 255 and decode back to
        /// that range.
        /// </summary>
        private static void ReadColorArrayBytes(Color[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                int count = arr.Length;

                for (int i = 0; i < count; ++i)
                {
                    byte packedR = buf.ReadByte();
                    byte packedG = buf.ReadByte();
                    byte packedB = buf.ReadByte();
                    byte packedA = buf.ReadByte();
                    arr[i].r = ((float)packedR - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    arr[i].g = ((float)packedG - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    arr[i].b = ((float)packedB - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                    arr[i].a = ((float)packedA - _kMaxUint8Div2) / _kMaxUint8Div2Minus1;
                }
            }
        }

        /// <summary>
        /// Inverse of WriteVector2Array16bit, used for all three UV sets: four bound floats in the
        /// order min x, max x, min y, max y, then two 16-bit values per element.
        /// </summary>
        private static void ReadVector2Array16bit(Vector2[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                int count = arr.Length;

                if (count > 0)
                {
                    Vector2 min = new Vector2(),
                            max = new Vector2();

                    min.x = buf.ReadSingle();
                    max.x = buf.ReadSingle();
                    min.y = buf.ReadSingle();
                    max.y = buf.ReadSingle();

                    float span1 = max.x - min.x;
                    float span2 = max.y - min.y;

                    for (int i = 0; i < count; i++)
                    {
                        ushort packedX = buf.ReadUInt16();
                        ushort packedY = buf.ReadUInt16();
                        // Example: bounds -0.001 and 1.001 with packed 32767 give 32767 / 65535 *
                        // 1.002 - 0.001, about 0.49999.
                        float x = packedX / _kMaxUInt16 * span1 + min.x;
                        float y = packedY / _kMaxUInt16 * span2 + min.y;

                        arr[i].Set(x, y);
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Inverse of WriteMatrix4x4Array16bit. One min and max pair covers every component of
        /// every matrix, and each matrix is rebuilt from 16 values through the single-index
        /// indexer.
        /// </summary>
        private static void ReadMatrix4x4Array16bit(Matrix4x4[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                int count = arr.Length;

                if (count > 0)
                {
                    Vector2 minMax = new Vector2();

                    minMax.x = buf.ReadSingle();
                    minMax.y = buf.ReadSingle();

                    float span = minMax.y - minMax.x;

                    for (int i = 0; i < count; i++)
                    {
                        for (int j = 0; j < _kMatrixLength; j++)
                        {
                            ushort packed = buf.ReadUInt16();
                            // Assigning through arr[i][j] updates the stored matrix because array
                            // elements are variables, not copies.
                            arr[i][j] = packed / _kMaxUInt16 * span + minMax.x;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Inverse of WriteBoneWeightArray16bit. For each element it decodes four weights against
        /// the one shared bound pair, then reads four raw 32-bit bone indices, in that order.
        /// </summary>
        private static void ReadBoneWeightArray16bit(BoneWeight[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                int count = arr.Length;

                if (count > 0)
                {
                    Vector2 minMax = new Vector2();

                    minMax.x = buf.ReadSingle();
                    minMax.y = buf.ReadSingle();

                    float span = minMax.y - minMax.x;

                    for (int i = 0; i < count; i++)
                    {
                        ushort packed = buf.ReadUInt16();
                        // Example: bounds 0 and 1 with packed 16383 give about 0.24999.
                        arr[i].weight0 = packed / _kMaxUInt16 * span + minMax.x;
                        packed = buf.ReadUInt16();
                        arr[i].weight1 = packed / _kMaxUInt16 * span + minMax.x;
                        packed = buf.ReadUInt16();
                        arr[i].weight2 = packed / _kMaxUInt16 * span + minMax.x;
                        packed = buf.ReadUInt16();
                        arr[i].weight3 = packed / _kMaxUInt16 * span + minMax.x;

                        // Bone indices are stored unquantized, so they come back exactly.
                        arr[i].boneIndex0 = buf.ReadInt32();
                        arr[i].boneIndex1 = buf.ReadInt32();
                        arr[i].boneIndex2 = buf.ReadInt32();
                        arr[i].boneIndex3 = buf.ReadInt32();
                    }
                }
            }
        }

        
        /// <summary>
        /// Writes six bound floats, then three 16-bit values per vertex; each axis is scaled so its
        /// minimum maps to 0 and its maximum to 65535.
        /// </summary>
        private static void WriteVector3Array16bit(Vector3[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null && arr.Length > 0)
            {
                // Determine minimum and maximum values
                var bounds = new Bounds (arr[0], _kVector3Eps);

                // The bounds start as a box of size 0.001 centered on the first vertex and
                // Encapsulate only grows it. Each axis span is therefore at least 0.001, and the
                // divisions below never divide by zero, even for a flat or single-vertex mesh.
                var count = arr.Length;

                for (var i = 0; i < count; ++i)
                {
                    var vert = arr[i];

                    bounds.Encapsulate (vert);
                }

                // Example: when the first vertex has x = -1 and the largest x is 3, min.x is
                // -1.0005 and max.x is 3, since the initial box reaches only 0.0005 past the first
                // vertex.
                Vector3 min = bounds.min;
                Vector3 max = bounds.max;

                // Bounds go out interleaved per axis, the order ReadVector3Array16Bit reads them.
                buf.Write(min.x);
                buf.Write(max.x);
                
                buf.Write(min.y);
                buf.Write(max.y);

                buf.Write(min.z);
                buf.Write(max.z);

                float xSpan = (max.x - min.x);
                float ySpan = (max.y - min.y);
                float zSpan = (max.z - min.z);

                for (int i = 0; i < count; ++i)
                {
                    // The clamp keeps rounding from pushing a value outside 0 to 65535 before the
                    // cast. Example: with min.x -1 and max.x 3, x = 1 gives 2 / 4 * 65535 =
                    // 32767.5.
                    float x = Mathf.Clamp(((float)arr[i].x - min.x) / xSpan * _kMaxUInt16, 0.0f, _kMaxUInt16);
                    float y = Mathf.Clamp(((float)arr[i].y - min.y) / ySpan * _kMaxUInt16, 0.0f, _kMaxUInt16);
                    float z = Mathf.Clamp(((float)arr[i].z - min.z) / zSpan * _kMaxUInt16, 0.0f, _kMaxUInt16);
                    // The cast truncates toward zero, so 32767.5 becomes 32767; a decoded value
                    // can land up to one step below the input, where one step is span / 65535.
                    ushort packedX = (ushort)x;
                    ushort packedY = (ushort)y;
                    ushort packedZ = (ushort)z;

                    buf.Write(packedX);
                    buf.Write(packedY);
                    buf.Write(packedZ);
                }
            }
        }


        /// <summary>
        /// Encodes each component as c * 127 + 128, clamped to 0 to 255 and truncated, so 1 becomes
        /// 255, 0 becomes 128 and -1 becomes 1. No bounds are written, so the section is exactly
        /// three bytes per normal.
        /// </summary>
        private static void WriteVector3ArrayBytes(Vector3[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                foreach (Vector3 norm in arr)
                {
                    // Example: 0.5 gives 191.5, stored as 191, which ReadVector3ArrayBytes decodes
                    // to 63 / 127, about 0.496.
                    byte packedX = (byte) Mathf.Clamp( (float)norm.x * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedY = (byte) Mathf.Clamp( (float)norm.y * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedZ = (byte) Mathf.Clamp( (float)norm.z * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    
                    buf.Write(packedX);
                    buf.Write(packedY);
                    buf.Write(packedZ);
                }
            }
        }


        /// <summary>
        /// Four-component form of the normal encoding, used for tangents; a w of -1 or 1 becomes
        /// byte 1 or 255.
        /// </summary>
        private static void WriteVector4ArrayBytes( Vector4[] arr, BinaryRW buf )
        {
            if (arr != null && buf != null)
            {
                foreach (Vector4 vec in arr)
                {
                    byte packedX = (byte) Mathf.Clamp( (float)vec.x * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedY = (byte) Mathf.Clamp( (float)vec.y * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedZ = (byte) Mathf.Clamp( (float)vec.z * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedW = (byte) Mathf.Clamp( (float)vec.w * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );

                    buf.Write(packedX);
                    buf.Write(packedY);
                    buf.Write(packedZ);
                    buf.Write(packedW);
                }
            }
        }

        /// <summary>
        /// Same byte encoding applied to r, g, b and a; ReadColorArrayBytes undoes it with the
        /// matching formula.
        /// </summary>
        private static void WriteColorArrayBytes(Color[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null)
            {
                foreach (Color color in arr)
                {
                    byte packedR = (byte) Mathf.Clamp( (float)color.r * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedG = (byte) Mathf.Clamp( (float)color.g * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedB = (byte) Mathf.Clamp( (float)color.b * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );
                    byte packedA = (byte) Mathf.Clamp( (float)color.a * _kMaxUint8Div2Minus1 + _kMaxUint8Div2, 0.0f, _kMaxUInt8 );

                    buf.Write(packedR);
                    buf.Write(packedG);
                    buf.Write(packedB);
                    buf.Write(packedA);
                }
            }
        }


        /// <summary>
        /// Writes four bound floats and two 16-bit values per element; the same helper serves uv,
        /// uv1 and uv2.
        /// </summary>
        private static void WriteVector2Array16bit(Vector2[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null && arr.Length > 0)
            {
                // Determine minimum and maximum values
                Vector2 min = arr[0] - _kVector2Eps;
                // Starting from the first element widened by 0.001 on each side keeps each span at
                // least 0.002, so the divisions below are by a nonzero value.
                Vector2 max = arr[0] + _kVector2Eps;

                foreach (Vector2 uv in arr)
                {
                    min.x = Mathf.Min(min.x, uv.x);
                    min.y = Mathf.Min(min.y, uv.y);

                    max.x = Mathf.Max(max.x, uv.x);
                    max.y = Mathf.Max(max.y, uv.y);
                }

                // The order min x, max x, min y, max y must match ReadVector2Array16bit.
                buf.Write(min.x);
                buf.Write(max.x);

                buf.Write(min.y);
                buf.Write(max.y);

                float xSpan = (max.x - min.x);
                float ySpan = (max.y - min.y);

                foreach (Vector2 uv in arr)
                {
                    // Example: with bounds -0.001 and 1.001, u = 0.5 gives 0.501 / 1.002 * 65535 =
                    // 32767.5, stored as 32767.
                    float x = (uv.x - min.x) / xSpan * _kMaxUInt16;
                    float y = (uv.y - min.y) / ySpan * _kMaxUInt16;
                    ushort packedX = (ushort)x;
                    ushort packedY = (ushort)y;

                    buf.Write(packedX);
                    buf.Write(packedY);
                }
            }
        }

        /// <summary>
        /// Packs all bind pose components against one shared range. The min and max are taken over
        /// all 16 values of every matrix and written as two floats, then each value is scaled to 0
        /// to 65535.
        /// </summary>
        private static void WriteMatrix4x4Array16bit(Matrix4x4[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null && arr.Length > 0)
            {
                // Determine minimum and maximum values
                Vector2 minMax = new Vector2( float.MaxValue, float.MinValue );

                // Starting at float.MaxValue and float.MinValue lets the first component replace
                // both.
                foreach (Matrix4x4 matrix in arr)
                {
                    for (int i = 0; i < _kMatrixLength; i++)
                    {
                        minMax.x = Mathf.Min(minMax.x, matrix[i]);
                        minMax.y = Mathf.Max(minMax.y, matrix[i]);
                    }
                }

                buf.Write(minMax.x);
                buf.Write(minMax.y);

                // Example: components spanning -2 to 5 give a span of 7, and a component of 0
                // becomes 2 / 7 * 65535, about 18724.3, stored as 18724.
                float span = minMax.y - minMax.x;

                foreach (Matrix4x4 matrix in arr)
                {
                    for (int i = 0; i < _kMatrixLength; i++)
                    {
                        float val = (matrix[i] - minMax.x) / span * _kMaxUInt16;
                        buf.Write((ushort)val);
                    }
                }
            }
        }


        /// <summary>
        /// Writes two shared bound floats over all four weights of every element. Each element then
        /// gets four 16-bit weights followed by four 32-bit indices, the 24 bytes
        /// CalculateSizeInBytes counts.
        /// </summary>
        private static void WriteBoneWeightArray16bit(BoneWeight[] arr, BinaryRW buf)
        {
            if (arr != null && buf != null && arr.Length > 0)
            {
                // Determine minimum and maximum values
                Vector2 minMax = new Vector2(float.MaxValue, float.MinValue);

                foreach (BoneWeight boneWeight in arr)
                {
                    minMax.x = Mathf.Min(minMax.x, boneWeight.weight0);
                    minMax.x = Mathf.Min(minMax.x, boneWeight.weight1);
                    minMax.x = Mathf.Min(minMax.x, boneWeight.weight2);
                    minMax.x = Mathf.Min(minMax.x, boneWeight.weight3);

                    minMax.y = Mathf.Max(minMax.y, boneWeight.weight0);
                    minMax.y = Mathf.Max(minMax.y, boneWeight.weight1);
                    minMax.y = Mathf.Max(minMax.y, boneWeight.weight2);
                    minMax.y = Mathf.Max(minMax.y, boneWeight.weight3);
                }

                // Only the weights are range-packed; the indices play no part in the bounds.
                buf.Write(minMax.x);
                buf.Write(minMax.y);

                float span = minMax.y - minMax.x;

                foreach (BoneWeight boneWeight in arr)
                {
                    // Example: with weights spanning 0 to 1, a weight of 0.25 becomes 16383.75,
                    // stored as 16383.
                    float val = (boneWeight.weight0 - minMax.x) / span * _kMaxUInt16;
                    buf.Write((ushort)val);
                    val = (boneWeight.weight1 - minMax.x) / span * _kMaxUInt16;
                    buf.Write((ushort)val);
                    val = (boneWeight.weight2 - minMax.x) / span * _kMaxUInt16;
                    buf.Write((ushort)val);
                    val = (boneWeight.weight3 - minMax.x) / span * _kMaxUInt16;
                    buf.Write((ushort)val);

                    // Indices go out as full ints, matching ReadInt32 in ReadBoneWeightArray16bit.
                    buf.Write(boneWeight.boneIndex0);
                    buf.Write(boneWeight.boneIndex1);
                    buf.Write(boneWeight.boneIndex2);
                    buf.Write(boneWeight.boneIndex3);
                }
            }
        }

    } // class MeshSerializer

} // namespace dortelor.tech
