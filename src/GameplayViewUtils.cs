/*
 * Builds a four-character code of '1' and '0' from a tile's connection directions in N, E, S, W
 * order. It can rotate such a code by one step and convert a rotation count into degrees.
 */
using System.Collections.Generic;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using UnityEngine;

public static class GameplayViewUtils
{
    public static string GetConnectionsSpriteCodeFromList(List<Point2D> connections)
    {
        List<Point2D> orderedList = new List<Point2D>();
        orderedList.Add(Point2D.N);
        orderedList.Add(Point2D.E);
        orderedList.Add(Point2D.S);
        orderedList.Add(Point2D.W);
        return FillSpriteCodeBasedOnDataAndTemplate(connections, orderedList);
    }

    private static string FillSpriteCodeBasedOnDataAndTemplate(List<Point2D> data, List<Point2D> template)
    {
        string result = string.Empty;
        for (int i = 0; i < template.Count; i++)
        {
            // Example: [E, S] gives "0110". Duplicates and points outside the template have no
            // effect.
            if (data.Contains(template[i]))
            {
                result += '1';
            }
            else
            {
                result += '0';
            }
        }
        return result;
    }

    public static string RotateSpriteCode(string code)
    {
        bool[] booleanCode = new bool[code.Length];
        for (int i = 0; i < code.Length; i++)
        {
            if (code[i] == '1')
            {
                // Each set flag moves one place to the right, and the last wraps to the first.
                // Example: "1100" becomes "0110" and "0001" becomes "1000", so N moves to E, E to
                // S and so on.
                int j = (i + 1) % code.Length;
                booleanCode[j] = true;
            }
        }
        string returnCode = string.Empty;
        for (int i = 0; i < booleanCode.Length; i++)
        {
            if (booleanCode[i])
            {
                returnCode += '1';
            }
            else { returnCode += '0'; }
        }
        return returnCode;
    }

    public static float GetRotationInDegrees(int rotation)
    {
        // Sector size is 360 divided by the number of names in DirectionTetra, and the result is
        // negated. Example: with four names, rotation 1 gives -90 degrees.
        float sectorDegrees = 360f / System.Enum.GetNames(typeof(DirectionTetra)).Length;
        return rotation * (-sectorDegrees);
    }
}
