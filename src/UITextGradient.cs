/*
 * Tints each vertex of a UI graphic with a two-colour gradient at a chosen angle, computing the
 * blend in a normalised unit square.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{
    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;
    [Range(-180, 180)] public float m_angle = 0;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!enabled)
            return;

        var rect = graphic.rectTransform.rect;
        // グラデーションベクトル
        var dir = UIGradientUtils.RotationDir(m_angle);

        // 各種パラメータはShader側で正規化空間("0.0"～"1.0"の範囲)での演算を行っているためそれに合わせる
        var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0, 0, 1, 1), dir);

        UIVertex vertex = default;
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vertex, i);
            // Each vertex is mapped to a corner of the unit square by its index within a group of
            // four, so the gradient spans each quad.
            var pos = UIGradientUtils.VerticePositions[i % 4];

            // 正規化済み座標に対して行列計算し、各種座標の取得
            var localPos = localPositionMatrix * pos;

            // Multiplying keeps the vertex's own colour; a localPos.y of 0 gives m_color2 and 1
            // gives m_color1.
            vertex.color *= Color.Lerp(m_color2, m_color1, localPos.y);
            vh.SetUIVertex(vertex, i);
        }
    }
}
