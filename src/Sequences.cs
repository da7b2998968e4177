using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence
                       .Append(target.DOMoveY(2, 1))
                       .Join(target.DORotate(new Vector3(0, 135, 0), 1)) //Roda 135 graus sobre os seus Eixos
                       .Append(target.DOScaleY(0.2f, 1)) //Diminui a escala "Y" para 0.2 em 1 segundo
                       .Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative()) //Insere um DotWeening, válido apenas dentro de uma Sequencia, por tempo especifico em Segundos
                       .SetLoops(4, LoopType.Yoyo);
    }
}
