/*
 * Resolves which button image to show for a Rewired input element. Each hardware GUID either has
 * its own image table, keyed by element identifier, or a redirect to another GUID whose table it
 * borrows. GetActionMap finds the element bound to an action, and GetControllerImageName passes
 * that element's hardware GUID and id to GetControllerImages. GetControllerImages follows
 * redirects until it reaches an image table, then looks up the key. Both tables are built once in
 * the static constructor and are not changed afterwards in this code.
 */
using System;
using System.Collections.Generic;
using Rewired;

namespace NorviVan
{
    public static class ControllerMappings
    {
        /// <summary>
        /// These strings are parsed once into the Guid structs below, and lookups compare those
        /// structs, so letter case in the strings does not matter.
        /// </summary>
        private const string JOYCON_L_GUID = "3eb01142-da0e-4a86-8ae8-a15c2b1f2a04";
        private const string JOYCON_R_GUID = "605dc720-1b38-473d-a459-67d5857aa6ea";
        private const string JOYCON_BOTH_GUID = "521b808c-0248-4526-bc10-f1d16ee76bf1";
        private const string JOYCON_HANDHELD_GUID = "1fbdd13b-0795-4173-8a95-a2a75de9d204";
        private const string JOYCON_PRO_GUID = "7bf3154b-9db8-4d52-950f-cd0eed8a5819";
        private const string XBOX_360_GUID = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";
        private const string XBOX_ONE_GUID = "19002688-7406-4f4a-8340-8d25335406c8";

        private static readonly Guid JOYCON_L_GUID_STRUCT = new Guid(JOYCON_BOTH_GUID);
        private static readonly Guid JOYCON_R_GUID_STRUCT = new Guid(JOYCON_R_GUID);
        private static readonly Guid JOYCON_BOTH_GUID_STRUCT = new Guid(JOYCON_BOTH_GUID);
        private static readonly Guid JOYCON_HANDHELD_GUID_STRUCT = new Guid(JOYCON_HANDHELD_GUID);
        private static readonly Guid JOYCON_PRO_GUID_STRUCT = new Guid(JOYCON_PRO_GUID);
        private static readonly Guid XBOX_360_GUID_STRUCT = new Guid(XBOX_360_GUID);
        private static readonly Guid XBOX_ONE_GUID_STRUCT = new Guid(XBOX_ONE_GUID);

        /// <summary>
        /// Maps a hardware GUID to its image table; a lookup can only succeed on a GUID present
        /// here.
        /// </summary>
        static readonly Dictionary<Guid, ControllerImageMapping> controllerImageMappings;
        /// <summary>
        /// Maps a hardware GUID to a redirect; it is consulted only when that GUID has no image
        /// table of its own.
        /// </summary>
        static readonly Dictionary<Guid, ControllerMapping> controllerMappings;

        static ControllerMappings()
        {
            // Each inner dictionary maps a Rewired element identifier id to its image; an id
            // missing from a table makes GetControllerImages return false.
            controllerImageMappings = new Dictionary<Guid, ControllerImageMapping>() {

                {JOYCON_PRO_GUID_STRUCT, new ControllerImageMapping(
                        new Dictionary<int, KeyDescription>() {
                        {0, new KeyDescription("SWITCH_Stick", stick:true)},
                        {1,new KeyDescription("SWITCH_Stick", stick:true)},
                        {2, new KeyDescription("SWITCH_Stick", stick:true)},
                        {3, new KeyDescription("SWITCH_Stick", stick:true)},
                        {4, new KeyDescription("SWITCH_B")},
                        {5, new KeyDescription("SWITCH_A")},
                        {6, new KeyDescription("SWITCH_Y")},
                        {7, new KeyDescription("SWITCH_X")},
                        {8, new KeyDescription("SWITCH_L")},
                        {9, new KeyDescription("SWITCH_R")},
                        {10, new KeyDescription("SWITCH_ZL")},
                        {11, new KeyDescription("SWITCH_ZR")},
                        {12, new KeyDescription("SWITCH_MINUS")},
                        {13, new KeyDescription("SWITCH_PLUS")},
                        {14, new KeyDescription("SWITCH_CAPTURE")},
                        {15, new KeyDescription("SWITCH_HOME")},
                        {16, new KeyDescription("SWITCH_STICK", stick:true)},
                        {17, new KeyDescription("SWITCH_STICK", stick:true)},
                        {18, new KeyDescription("SWITCH_UP")},
                        {19, new KeyDescription("SWITCH_RIGHT")},
                        {20, new KeyDescription("SWITCH_DOWN")},
                        {21, new KeyDescription("SWITCH_LEFT")},
                        {22, new KeyDescription("SWITCH_Stick")},
                        {23, new KeyDescription("SWITCH_Stick")}}

                )
                },

                {XBOX_360_GUID_STRUCT,  new ControllerImageMapping(
                        new Dictionary<int, KeyDescription>() {
                        {0, new KeyDescription("SWITCH_Stick", stick:true)},
                        {1, new KeyDescription("SWITCH_Stick", stick:true)},
                        {2, new KeyDescription("SWITCH_Stick", stick:true)},
                        {3, new KeyDescription("SWITCH_Stick", stick:true)},
                        {4, new KeyDescription("XB1_LT")},
                        {5, new KeyDescription("XB1_RT")},
                        {6, new KeyDescription("xbox_a")},
                        {7, new KeyDescription("xbox_b")},
                        {8, new KeyDescription("xbox_x")},
                        {9, new KeyDescription("xbox_y")},
                        {10, new KeyDescription("XB1_LB")},
                        {11, new KeyDescription("XB1_RB")},
                        {12, new KeyDescription("path92")},
                        {13, new KeyDescription("path932")},
                        {14, new KeyDescription("")},
                        {15, new KeyDescription("")},
                        {16, new KeyDescription("SWITCH_PLUS")},
                        {17, new KeyDescription("SWITCH_PLUS")},
                        {18, new KeyDescription("SWITCH_PLUS")},
                        {19, new KeyDescription("SWITCH_PLUS")},
                        {20, new KeyDescription("SWITCH_Stick")},
                        {21, new KeyDescription("SWITCH_Stick")},
                        {22, new KeyDescription("XB1_X")},
                        }
                )
                }

            };

            // Every redirect here points at a GUID that has its own image table, so resolution
            // takes at most one hop. None of them sets mappedKeys, so element ids pass through
            // unchanged.
            controllerMappings = new Dictionary<Guid, ControllerMapping>
            {
                { JOYCON_HANDHELD_GUID_STRUCT, new ControllerMapping(JOYCON_PRO_GUID_STRUCT)},
                { JOYCON_BOTH_GUID_STRUCT, new ControllerMapping(JOYCON_PRO_GUID_STRUCT)},
                { XBOX_ONE_GUID_STRUCT, new ControllerMapping(XBOX_360_GUID_STRUCT)}
            };
        }

        /// <summary>
        /// Holds the image for one element: a single name or, for axes, separate names for each
        /// direction, chosen by GetImage.
        /// </summary>
        public class KeyDescription
        {
            // used if we have a controller input without a controller image
            public string imageName;
            // use double image buttons
            public string imagePos;
            public string imageNegative;
            // stick button
            public bool stick;

            /// <summary>
            /// Leaves both direction names null, so GetImage always returns imageName.
            /// </summary>
            public KeyDescription(string image, bool stick = false)
            {
                this.imageName = image;
                this.stick = stick;
            }


            public KeyDescription(string image, string imagePos, string imageNegative, bool stick = false)
            {
                this.imageName = image;
                this.imagePos = imagePos;
                this.imageNegative = imageNegative;
                this.stick = stick;
            }

            public string GetImage(AxisRange range)
            {
                // A null or empty direction name (as from the two-argument constructor) falls
                // back to imageName.
                if (range == AxisRange.Positive && !string.IsNullOrEmpty(this.imagePos))
                {
                    return this.imagePos;
                }
                if (range == AxisRange.Negative && !string.IsNullOrEmpty(this.imageNegative))
                {
                    return this.imageNegative;
                }
                return this.imageName;
            }

        }


        /// <summary>
        /// Holds the image table for one hardware GUID; the constructor fills only keys.
        /// </summary>
        public class ControllerImageMapping
        {

            public string stickBase;
            public string stickImage;
            public Dictionary<int, KeyDescription> keys;
            public ControllerImageMapping(Dictionary<int, KeyDescription> keys)
            {
                this.keys = keys;
            }
        }

        /// <summary>
        /// Redirects one GUID to another, with an optional table that translates element ids.
        /// </summary>
        public class ControllerMapping
        {
            public Guid mappedGui;
            /// <summary>
            /// The index is the source element id and the value is the target id; a null or empty
            /// array keeps ids as they are.
            /// </summary>
            public int[] mappedKeys;

            public ControllerMapping(Guid mappedGui)
            {
                this.mappedGui = mappedGui;
            }
            public bool IsIdentity()
            {
                return mappedKeys == null || mappedKeys.Length == 0;
            }
            /// <summary>
            /// With mappedKeys {3, 7}, key 1 maps to 7 and key 2 maps to -1, which callers treat as
            /// not found. With no table, every key maps to itself, negative keys included.
            /// </summary>
            public int MapKey(int key)
            {
                if (IsIdentity())
                {
                    return key;
                }
                if (key >= 0 && key < mappedKeys.Length)
                {
                    return mappedKeys[key];
                }
                return -1;
            }

        }


        // id is the key id
        public static bool GetControllerImages(Guid hardwareGuid, int key, out ControllerImageMapping resultImageMapping, out KeyDescription resultKey)
        {
            // Example: element 5 on XBOX_ONE_GUID has no image table of its own, so it is
            // redirected to XBOX_360_GUID with id 5 unchanged and resolves to XB1_RT.
            ControllerImageMapping foundMapping = null;
            // Each pass follows one redirect hop. The loop ends on a GUID that has an image table,
            // or returns false when a GUID has neither table.
            while (!controllerImageMappings.TryGetValue(hardwareGuid, out foundMapping))
            {
                ControllerMapping mapping;
                if (!controllerMappings.TryGetValue(hardwareGuid, out mapping))
                {
                    resultImageMapping = null;
                    resultKey = null;
                    return false;
                }
                // The id is translated into the target GUID's numbering before the GUID switches,
                // because the target table is indexed by that numbering.
                key = mapping.MapKey(key);
                if (key < 0)
                {
                    // key not found
                    resultImageMapping = null;
                    resultKey = null;
                    return false;
                }
                else
                {
                    hardwareGuid = mapping.mappedGui;
                }
            }
            // The image table is returned even when the key is missing, so resultImageMapping can
            // be non-null on a false result.
            resultImageMapping = foundMapping;
            if (foundMapping.keys.TryGetValue(key, out resultKey))
                return true;
            resultKey = null;
            return false;

        }

        /// <summary>
        /// Returns the first element map bound to the action, searching only the player's current
        /// controller if ControllerEngine reports one, and all of the player's maps otherwise.
        /// Returns null if either argument is null or no binding exists.
        /// </summary>
        public static ActionElementMap GetActionMap(Player player, InputAction action)
        {
            if (action == null || player == null)
                return null;
            Controller controller = ControllerEngine.GetController(player);
            ActionElementMap aem = null;
            if (controller != null)
            {
                aem = player.controllers.maps.GetFirstElementMapWithAction(controller, action.id, false);
            }
            else
            {
                aem = player.controllers.maps.GetFirstElementMapWithAction(action.id, false);
            }
            if (aem == null)
                return null;
            return aem;

        }

        /// <summary>
        /// Returns an empty string when the element is null or when no image is found for its GUID
        /// and element id.
        /// </summary>
        public static string GetControllerImageName(ActionElementMap element)
        {
            if (element == null)
            {
                return "";
            }
            ControllerMappings.ControllerImageMapping imageMapping;
            KeyDescription keyResult;
            if (ControllerMappings.GetControllerImages(element.controllerMap.hardwareGuid, element.elementIdentifierId, out imageMapping, out keyResult))
            {
                // Uses imageName directly rather than GetImage, so any per-direction names on axis
                // entries are ignored here.
                return keyResult.imageName;
            }
            return "";
        }

    }
}
