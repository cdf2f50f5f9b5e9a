using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Dorrilix.Core.Managers;

//This class represents the shape and tiles that an ability will hit.
public abstract class AreaOfEffect : MonoBehaviour, IAreaOfEffect
{
    //List of grid positions used for area of effect. 
    public List<Point> Tiles { get; set;}
    //Origin of the ability being used. This will determine the projection of the shape towards a direction.
    public Point Origin {get; set;}
    //Size is the diameter of the current area ability shape. Different size shapes have different algorithms used to construct their shape
    public int Size {get; set;}
    //The shape of the area of effect. Shapes include square, star, line, cone
    public AreaShape AreaShape {get; protected set;}
    //This is what the ability will target, friend, enemy or any
    public AreaType AreaType {get; set;}
    //Whether or not the shape will follow mouse movements
    public AreaMovement AreaMovement {get; protected set;}
    protected IGameManager gameManager;
    protected string mode;
    
    protected abstract void Awake();
    protected abstract void Start();
    protected abstract void Update();

    //Get reference to the Game Manager to understand currrent level values such as current mode and tile map size
    public void ReferenceGameController(){
        GameObject gmNode = GameObject.Find("GameManager");
        if(gmNode && gmNode.tag == "Singleton")
            gameManager = Singleton<GameManager>.Instance;
        else
        {
            gameManager = null;
            Debug.LogWarning("Couldn't reference Game Manager.");
        }
    }

    //Load Game Controller dependency
    public void LoadGameController(IGameManager controller){
        gameManager = controller;
    }

    //Add initial area of effect method. This method will be instantiated. This could be in the form of a Unity prefab inspector reference, dependency injection or another form.
    public abstract void InitialiseBuildingValues();
    //Instantiate 
    public abstract void InstantiateTiles();

    //A square area of effect is an effect that is in the shape of a square. Supports odd numbers only.
    public void BuildSquareArea(Point origin, int size = 1){
        //Invalid sized square area of effect. Must be odd.
        if(size % 2 == 0){
            throw new InvalidSizeError("Can't create a square area with an even tile length.");
        }

        this.AreaShape = AreaShape.square;
        List<Point> tiles = new List<Point>();
        Origin = origin;
        
        // Half the side rounded down, so the square is centred on origin: size 3 gives projection
        // 1 and tiles from origin-1 to origin+1 on each axis.
        int projection = (int)Math.Floor(size/2f);

        for(int i = 0; i < size; ++i){
            for(int j = 0; j < size; ++j){
                tiles.Add(new Point((i + origin.x) - projection, (j + origin.y) - projection));
            }
        }

        Tiles = tiles;
        Size = size;
    }

    /// <summary>
    /// Unlike the square builder, this leaves AreaMovement unchanged.
    /// </summary>
    public void BuildStarArea(Point origin, int size = 1){
        Tiles = GetStarArea(origin, size);
        Origin = origin;
        Size = size;
    }

    //A star area of effect is an effect that looks out towards adjacent squares of a multi sized diameter. supports odd numbers only and may differ in shape for varying sizes.
    public List<Point> GetStarArea(Point origin, int size = 1){
        //Invalid sized square area of effect. Must be odd.
        if(size % 2 == 0){
            throw new InvalidSizeError("Can't create a star area with an even tile length.");
        }

        this.AreaShape = AreaShape.star;
        List<Point> star = new List<Point>();        
        FillStar(origin, star, size);

        return star;
    }

    void FillStarLine(int line, int count, int size, Point originOffset, List<Point> star){
        // Centres the row horizontally: size 5 with count 1 gives margin 2, so only column 2 of
        // 0..4 is filled.
        int margin = (size - count)/2;

        for(int i = margin; i < margin + count; ++i){
            // Subtracting size/2 on both axes shifts the local 0..size-1 grid so originOffset sits
            // at its centre.
            star.Add(new Point((i + originOffset.x) - size/2, (line + originOffset.y) - size/2));
        }
    }

    /// <summary>
    /// Builds a diamond row by row. Rows above the middle grow by two tiles, then the middle row,
    /// then rows filled from the far end back in. Size 5 gives row widths 1,3,5,3,1.
    /// </summary>
    public void FillStar(Point originOffset, List<Point> star, int size){
        int count = 1;
        for(int i = 0; i < size/2; ++i){
            FillStarLine(i, count, size, originOffset, star);
            count += 2;
        }
        FillStarLine(size/2, count, size, originOffset, star);

        count = 1;        
        for(int i = size - 1; i > size/2; --i){
            FillStarLine(i, count, size, originOffset, star);
            count += 2;
        }
    }

    //Create a line shape of effect
    public void BuildLineArea(Point origin, int size, Orientation orientation){
        if(orientation == Orientation.none){
            throw new InvalidParameterError("An orientation must be provided to create a line area of effect");
        }
        
        this.AreaShape = AreaShape.line;
        List<Point> tiles = new List<Point>();        
        Origin = origin;
        
        int x = 0;
        int y = 0;
        switch(orientation){
            case Orientation.north:
                y = 1;
                break;
            case Orientation.west:
                x = -1;
                break;
            case Orientation.south:
                y = -1;
                break;
            case Orientation.east:
                x = 1;
                break;
        }

        // The origin tile is always included, so a size of 0 or less still yields one tile.
        tiles.Add(new Point(origin.x, origin.y));
        for(int i = 1; i < size; ++i){
            tiles.Add(new Point(origin.x + (i*x), origin.y + (i*y)));
        }

        Tiles = tiles;
        Size = size;
        // Lines and cones set pivot movement, but square and star builders leave AreaMovement
        // unchanged.
        this.AreaMovement = AreaMovement.pivot;
    }

    //Create a cone shape of effect
    public void BuildConeArea(Point origin, int size, Orientation orientation){
        if(orientation == Orientation.none){
            throw new InvalidParameterError("An orientation must be provided to create a cone area of effect");
        }

        this.AreaShape = AreaShape.cone;
        List<Point> tiles = new List<Point>();
        Origin = origin;        
        
        int x = 0;
        int y = 0;
        switch(orientation){
            case Orientation.north:
                y = 1;
                break;
            case Orientation.west:
                x = -1;
                break;
            case Orientation.south:
                y = -1;
                break;
            case Orientation.east:
                x = 1;
                break;
        }

        // The spread runs perpendicular to the facing: a north or south cone widens along x, and
        // an east or west cone along y.
        int projectionY = y;
        int projectionX = x;

       // Row i sits i+1 tiles out from origin and holds 2i+1 tiles, so the origin itself is never
       // hit. North with size 2 gives (0,1), then (0,2), (-1,2) and (1,2) relative to origin.
       for(int i = 0; i < size; ++i){
            Point current = new Point(origin.x + (x + (i*x)), origin.y + (y  + (i*y)));
            tiles.Add(current);
            for(int j = 0; j < i; ++j){
                // Math.Abs keeps the two side tiles on opposite sides whatever the sign of the
                // direction.
                tiles.Add(new Point(current.x - Math.Abs((-projectionY - (j*projectionY))), current.y - Math.Abs((-projectionX - (j*projectionX)))));
                tiles.Add(new Point(current.x + Math.Abs((projectionY + (j*projectionY))), current.y + Math.Abs((projectionX + (j*projectionX)))));
            }
        }

        Tiles = tiles;
        Size = size;
        this.AreaMovement = AreaMovement.pivot;
    }

    protected void DeleteAllTileGameObjects(){
        // Count is read once. Destroy takes effect at the end of the frame, so the child indices
        // stay valid during the loop.
        int count = gameObject.transform.childCount;
        for(int i = 0; i < count; ++i){
            Destroy(gameObject.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Tiles are stored as given. AreaShape, Size and AreaMovement are left untouched.
    /// </summary>
    public void InitialiseCustomArea(Point origin, List<Point> tiles){
        Origin = origin;
        Tiles = tiles;
    }

    //Convert tile values to world positions. List version
    public List<Vector2> GetTilesWorldPosition(List<Point> tiles){
        // Only the exact string "Orthogonal" maps tiles one to one. Any other mode uses the
        // staggered projection.
        if(mode == "Orthogonal"){
            return new List<Vector2>(tiles.Select(x => (Vector2)x));
        }else{
            return Projection.PointListToStaggeredCoordinates(tiles);
        }
    }

    //Convert tile values to world positions. Singleton version
    public Vector2 GetTilesWorldPosition(Point tile){
        if(mode == "Orthogonal"){
            return new Vector2(tile.x, tile.y);
        }else{
            return Projection.PointToStaggeredCoordinate(tile);
        }
    }
}
