/*
 * Tints each vertex of a UI graphic with a color blended between two colors along an angle. The
 * vertex index modulo 4 picks a corner of a unit square, so each quad, such as each text glyph,
 * gets the whole gradient on its own. The gradient multiplies the existing vertex color.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{
    [Range(-180f, 180f)]
    public float m_angle = 0f;

    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!enabled)
            return;

        Rect rect = graphic.rectTransform.rect;
        Vector2 dir = UIGradientUtils.RotationDir(m_angle);

        UIGradientUtils.Matrix2x3 localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0f, 0f, 1f, 1f), dir);
        UIVertex vertex = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vertex, i);
            Vector2 texNormalizePos = UIGradientUtils.VerticePositions[(i % 4)];
            Vector2 pos = localPositionMatrix * texNormalizePos;
            // When pos.y is 0 the result is m_color2, and when it is 1 the result is m_color1.
            vertex.color *= Color.Lerp(m_color2, m_color1, pos.y);
            vh.SetUIVertex(vertex, i);
        }
    }

}
