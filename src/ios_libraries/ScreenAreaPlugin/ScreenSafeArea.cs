using System;


namespace Brarovik
{
    public static class ScreenSafeArea
    {

        /// <summary>
        /// スクリーンの安全領域取得
        /// </summary>
        /// <returns>スクリーンの安全領域</returns>
        public static EdgeInsets GetSafeArea()
        {
            return EdgeInsets.zero;
        }

        /// <summary>
        /// 文字列からデータを生成可能かを判定し、可能な場合は生成
        /// </summary>
        /// <param name="str">文字列</param>
        /// <param name="edgeInsets"></param>
        /// <returns></returns>
        private static bool TryGetEdgeInsetsFromString(string str, out EdgeInsets edgeInsets)
        {
            str = str.Replace("{", string.Empty).Replace("}", string.Empty);
            string[] floatStrs = str.Split(',');
            float top, left, bottom, right;
            if (floatStrs.Length == 4 &&
                float.TryParse(floatStrs[0], out top) &&
                float.TryParse(floatStrs[1], out left) &&
                float.TryParse(floatStrs[2], out bottom) &&
                float.TryParse(floatStrs[3], out right))
            {
                edgeInsets = new EdgeInsets(top, left, bottom, right);
                return true;
            }

            edgeInsets = EdgeInsets.zero;
            return false;
        }


        /// <summary>
		/// Edge insets.
		/// </summary>
		public class EdgeInsets
        {
            /// <summary>
			/// The top.
			/// </summary>
            public float top;

            /// <summary>
			/// The bottom.
			/// </summary>
            public float bottom;

            /// <summary>
			/// The left.
			/// </summary>
            public float left;

            /// <summary>
			/// The right.
			/// </summary>
            public float right;

            /// <summary>
			///  Initializes a new instance of the <see cref="Brarovik.ScreenSafeArea.EdgeInsets"/> class.
			/// </summary>
			/// <param name="top">Top.</param>
			/// <param name="left">Left.</param>
			/// <param name="bottom">Bottom.</param>
			/// <param name="right">Right.</param>
            public EdgeInsets(float top, float left, float bottom, float right)
            {
                this.top = top;
                this.left = left;
                this.bottom = bottom;
                this.right = right;
            }

            /// <summary>
            /// 全て0で設定されるEdgeInsets
            /// </summary>
            /// <value></value>
            public static EdgeInsets zero
            {
                get
                {
                    return new EdgeInsets(0, 0, 0, 0);
                }
            }

            /// <summary>
			/// Returns a <see cref="System.String"/> that represents the current <see cref="Brarovik.ScreenSafeArea.EdgeInsets"/>.
			/// </summary>
			/// <returns>A <see cref="System.String"/> that represents the current <see cref="Brarovik.ScreenSafeArea.EdgeInsets"/>.</returns>
            public override string ToString()
            {
                return string.Format("[EdgeInsets: ({0},{1},{2},{3})]", top, left, bottom, right);
            }
        }
    }
}
