/*
 * Produces randomized team textures. For each position in a merge-texture pool it builds a
 * TeamMergeableTexture and sets the pool's back texture. When the pool has associated collections,
 * it picks one at random and draws primary, secondary and tertiary colors from the given palette,
 * plus matching textures. Secondary and tertiary colors are redrawn until they are at least
 * ColorDifferenceThreshold away, by ColorData.Distance, from the colors chosen before them, or
 * until the try limit is spent.
 */
using System;
using System.Collections.Generic;
using SportsData;
using dortelor.tech;
using System.Linq;

namespace SportsData {
    public class TextureGenerator {
        public TextureGenerator() {
        }

        //-----------------------
        // Difference parameters for colors

        public static double ColorDifferenceThreshold = 220.0f;

        public static ColorData generateRandomColor(hhRandom random, bool includeAlpha = false) {
            ColorData newColor = new ColorData();

            newColor.R = (byte)random.Next(0, 255);
            newColor.G = (byte)random.Next(0, 255);
            newColor.B = (byte)random.Next(0, 255);
            if (includeAlpha) newColor.A = (byte)random.Next(0, 255);

            return newColor;
        }

        //-------------------------

        public static TeamMergeableTexture[] generateRandomMergeTexture(TeamMergeTexturePool mergeTextureList, List<ColorData> colors, bool randomizeBackColor, int maxTriesNoColorClash, hhRandom random) {

            // Result.
            TeamMergeableTexture[] result = new TeamMergeableTexture[mergeTextureList.positions.Length];

            // Positions whose pool has an empty collections map keep only the back texture and, if
            // requested, a back color.
            for (int i = 0; i < mergeTextureList.positions.Length; i++) {

                // Create a new texture for this position.
                result[i] = new TeamMergeableTexture(mergeTextureList.positions[i].x, mergeTextureList.positions[i].y);
               
                //---------------
                // Back.

                if (randomizeBackColor)
                    result[i].back.color = colors[random.Next(0, colors.Count - 1)];
                
                result[i].back.texture = mergeTextureList.back;
                result[i].useBackAlpha = mergeTextureList.useBackAlpha;

                //----------------
                // Random pick an asosiated texture collection.

                if (mergeTextureList.collections.Count > 0) {

                    // The chosen collection's key also serves as the primary texture name.
                    string selectedTexture = mergeTextureList.collections.Keys.ToArray()[random.Next(0, mergeTextureList.collections.Count - 1)];
                    TeamAssociatedMergeTexturePool selectedAssociatedPool = mergeTextureList.collections[selectedTexture];

                    //---------------
                    // Chose primary.

                    result[i].primary.texture = selectedTexture;
                    result[i].primary.color = colors[random.Next(0, colors.Count - 1)];

                    //---------------
                    // Chose secondary.

                    int numTries = 0;
                    // The body always runs once, so a maxTriesNoColorClash of 0 or 1 means a
                    // single draw. With a limit of 3, a third clashing draw is kept anyway.
                    do {
                        numTries++;
                       result[i].secondary.color = colors[random.Next(0, colors.Count - 1)];

                    } while (numTries < maxTriesNoColorClash && result[i].secondary.color.Distance(result[i].primary.color) < TextureGenerator.ColorDifferenceThreshold);

                    //--------------
                    // Tertiary.

                    numTries = 0;
                    // Tertiary A must differ from both secondary and primary. It is drawn after
                    // secondary, so the comparison uses the final secondary color.
                    do {
                        numTries++;
                        result[i].tertiaryA.color = colors[random.Next(0, colors.Count - 1)];

                    } while (numTries < maxTriesNoColorClash
                        && (result[i].tertiaryA.color.Distance(result[i].secondary.color) < TextureGenerator.ColorDifferenceThreshold
                        || result[i].tertiaryA.color.Distance(result[i].primary.color) < TextureGenerator.ColorDifferenceThreshold));

                    // Tertiary B reuses the secondary color rather than drawing its own.
                    result[i].tertiaryB.color = result[i].secondary.color;

                    //------------------
                    // Generate textures

                    if (selectedAssociatedPool.secondary.Count > 0)
                            result[i].secondary.texture = selectedAssociatedPool.secondary[random.Next(0, selectedAssociatedPool.secondary.Count - 1)];


                    // Tertiary
                    if (selectedAssociatedPool.tertiary.Count > 0) {
                        // One TertiaryTextureDefinition supplies both tertiary textures, keeping A
                        // and B as a matched pair.
                        TertiaryTextureDefinition textureSelection = selectedAssociatedPool.tertiary[random.Next(0, selectedAssociatedPool.tertiary.Count - 1)];
                        result[i].tertiaryA.texture = textureSelection.A;
                        result[i].tertiaryB.texture = textureSelection.B;
                    }

                } // End of if has asociated

            } // End of for

            return result;
        } // end of func

    } //End of class

}
