/*
 * Exercises the checkers engine from Start. It picks the first agent and lays out an 8x8 grid of
 * Image objects on the canvas. Then it creates a game, logs each piece's location and player, and
 * asks the agent for a move, which it applies. It computes a second move that is only logged, then
 * logs the pieces again.
 */
using UnityEngine;
using UnityEngine.UI;
using Checkers;
using Checkers.Agents;

public class Teste : MonoBehaviour{
    
    private CheckersAgent agent;
	public Image pInicial;
	public Canvas canvas;
    private readonly CheckersAgent[] agents =
	{
		new MinMaxSimpleAgent(0),
        new MinMaxSimpleAgent(1),
        new MinMaxSimpleAgent(2),
        new MinMaxSimpleAgent(3),
        new MinMaxComplexAgent(3),
	};
    private readonly string[] agentNames =
	{
		"Beginner",
		"Intermediate",
		"Advanced",
		"Expert",
		"Uber (Experimental)"
	};
	/// <summary>
	/// Spacing between grid cells on both axes.
	/// </summary>
	private float tamanho = 10f;

	public void montarTabuleiro(){
		float x = pInicial.transform.position.x; 
        float y = pInicial.transform.position.y; 

		
		// x advances once per column. y resets each column and advances before each cell, so cells
		// run from start+10 to start+80 on both axes.
		for (int i = 0; i < 8; i++){ 
			x += tamanho;
            y = pInicial.transform.position.y; 

            for (int j = 0; j < 8; j++){ 
                GameObject go = new GameObject(); 
                go.AddComponent<Image>(); 
                go.GetComponent<RectTransform>().SetParent(canvas.transform); 
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60); 
                go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1); 

				y += tamanho;
                // This sets the world-space position, with z fixed at 1.
                go.GetComponent<RectTransform>().position = new Vector3(x,y,1); 
			} 
		}
	}


    // Start is called before the first frame update
    void Start()
    {
        agent = agents[0];

		montarTabuleiro();

		var game = new CheckersGame();
        game.Play();
        var board = game.Board;
        // Empty squares come back as null and are skipped.
        foreach (var piece in board)
        {
            if (piece == null) continue;

            Debug.Log("Posicao: " + piece.Location.X + "," + piece.Location.Y + " | J: " + piece.Player);
					
        }

		var move  = agent.NextMove(game);

		// Logs only the first entry of the move's path.
		Debug.Log("Movimento  X: " + move.Path[0].X + " Y: " + move.Path[0].Y);
        game.MovePiece(move);

		// This second move is logged but never passed to MovePiece.
		move  = agent.NextMove(game);
		Debug.Log("Movimento  X: " + move.Path[0].X + " Y: " + move.Path[0].Y);

		foreach (var piece in board)
        {
            if (piece == null) continue;

            Debug.Log("Posicao: " + piece.Location.X + "," + piece.Location.Y + " | J: " + piece.Player);
					
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
