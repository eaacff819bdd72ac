using UnityEngine;


namespace SelviVio.Runtime.Core.Constants
{
    /// <summary>
    /// The first ten entries are base colours, followed by their darker versions in the same order,
    /// so base index i pairs with index i + 10.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        ///     Each color should have a 'Darken' counterpart:
        ///     (223, 10, 10, 255) ->
        ///     (123, 10, 10, 255)
        /// </summary>
        public static readonly Color32[] Palette =
        {
            new (17, 206, 45, 255), // 楽
            new (223, 10, 10, 255), // 怒
            new (32, 17, 219, 255), // 哀
            new (255, 240, 0, 255), // 驚
            new (154, 30, 227, 255), // 紫
            new (254, 1, 166, 255), // 桃
            new (0, 246, 255, 255), // 水
            new (255, 148, 0, 255), // 橙

            new (0, 255, 201, 255), // не нашел
            new (150, 150, 150, 255), // серый


            new (17, 126, 25, 255), // 楽
            new (123, 10, 10, 255), // 怒
            new (32, 17, 119, 255), // 哀
            new (155, 140, 0, 255), // 驚
            new (74, 30, 127, 255), // 紫
            new (154, 1, 86, 255), // 桃
            new (0, 146, 255, 255), // 水
            new (155, 78, 0, 255), // 橙

            new (0, 155, 101, 255), // не нашел
            new (100, 100, 100, 255), // серый
            new (64, 0, 0, 255), // бордовый
            new (255, 255, 255, 255),
            new (0, 0, 0, 255),
        };
    }
}
