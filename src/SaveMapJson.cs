/*
 * Serialises one map to a JSON string by hand, from either live Building objects or stored enemy
 * data records. Each constructor fills one family of lists and leaves the other null, and ToString
 * chooses per section whichever family is set. Live objects have their world position converted
 * back to data coordinates by adding 1, which reverses the offset used when the editor spawns
 * them. Every value, numbers included, is written as a quoted string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class SaveMapJson
{
    public int id { get; private set; }

    public string name { get; private set; }

    public int gold { get; private set; }

    public int elixir { get; private set; }

    /// <summary>
    /// Filled only by the first constructor, and null when the data constructor is used.
    /// </summary>
    public List<Building> buildings { get; private set; }
    public List<Building> obstacles { get; private set; }
    public List<Building> decorations { get; private set; }
    public List<Building> traps { get; private set; }

    /// <summary>
    /// Filled only by the second constructor, and null when the Building constructor is used.
    /// </summary>
    public List<EnemyBuildingData> buildingsData { get; private set; }
    public List<EnemyObstaclesData> obstaclesData { get; private set; }
    public List<EnemyDecorationData> decorationData { get; private set; }
    public List<EnemyTrapData> trapsData { get; private set; }


    /// <summary>
    /// Takes live scene objects; the data lists stay null, so ToString reads positions from each
    /// object's transform.
    /// </summary>
    public SaveMapJson(int id, string name, int gold, int elixir, List<Building> buildings, List<Building> obstacles, List<Building> decorations, List<Building> traps)
    {
        this.id = id;
        this.name = name;
        this.gold = gold;
        this.elixir = elixir;

        this.buildings = buildings;
        this.obstacles = obstacles;
        this.decorations = decorations;
        this.traps = traps;
    }

    /// <summary>
    /// Takes stored records; the live lists stay null, so ToString writes positions exactly as
    /// stored.
    /// </summary>
    public SaveMapJson(int id, string name, int gold, int elixir, List<EnemyBuildingData> buildings, List<EnemyObstaclesData> obstacles, List<EnemyDecorationData> decorations, List<EnemyTrapData> traps)
    {
        this.id = id;
        this.name = name;
        this.gold = gold;
        this.elixir = elixir;

        this.buildingsData = buildings;
        this.obstaclesData = obstacles;
        this.decorationData = decorations;
        this.trapsData = traps;
    }


    /// <summary>
    /// Writes id, name, gold and elixir, then the arrays buildings, rubbish (the obstacles),
    /// decorations and traps, with every field value in quotes, e.g.
    /// {"id":"3","name":"A",...,"traps":[]}.
    /// </summary>
    public override string ToString()
    {
        StringBuilder json = new StringBuilder();

        json.Append("{");
        json.Append("\"id\":\"");
        json.Append(id);

        json.Append("\",\"name\":\"");
        json.Append(name);

        json.Append("\",\"gold\":\"");
        json.Append(gold);

        json.Append("\",\"elixir\":\"");
        json.Append(elixir);

        //构建建筑
        json.Append("\",\"buildings\":[");

        // The test is on the live list: when it is null the data list is used instead.
        if (buildings == null)
        {
            for (int i = 0; i < buildingsData.Count; i++)
            {
                if (buildingsData[i] != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    // The id is the list index, not the object's id, so skipped null entries leave
                    // gaps such as 0, 2.
                    json.Append(i);

                    json.Append("\",\"building_id\":\"");
                    json.Append(buildingsData[i].typeId);

                    json.Append("\",\"level\":\"");
                    json.Append(buildingsData[i].level);

                    json.Append("\",\"position_x\":\"");
                    json.Append(buildingsData[i].position.x);
                    json.Append("\",\"position_y\":\"");
                    json.Append(buildingsData[i].position.y);

                    json.Append("\"},");

                }
            }
        }
        else
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                if (buildings[i] != null && buildings[i].myTransform != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"building_id\":\"");
                    json.Append(buildings[i].typeId);

                    json.Append("\",\"level\":\"");
                    json.Append(buildings[i].level);

                    json.Append("\",\"position_x\":\"");
                    // Truncates the world position and adds 1; world x 9.0 becomes "10", matching
                    // the data coordinate it came from.
                    json.Append((int)buildings[i].myTransform.position.x + 1);
                    json.Append("\",\"position_y\":\"");
                    json.Append((int)buildings[i].myTransform.position.z + 1);

                    json.Append("\"},");
                }
            }
        }
        //remove last ','
        if (json[json.Length - 1] == ',')
        {
            // Only a single trailing separator is removed; an empty section ends in '[' and stays
            // as [].
            json.Remove(json.Length - 1, 1);
        }

        json.Append("]");//结束构建建筑

        //构建垃圾
        json.Append(",\"rubbish\":[");

        // This test and the ones for decorations and traps check for a non-null live list, the
        // reverse of the buildings test, but they choose a source the same way.
        if (obstacles != null)
        {
            for (int i = 0; i < obstacles.Count; i++)
            {
                if (obstacles[i] != null && obstacles[i].myTransform != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"rubbish_id\":\"");
                    json.Append(obstacles[i].typeId);

                    json.Append("\",\"position_x\":\"");
                    json.Append((int)obstacles[i].myTransform.position.x + 1);
                    json.Append("\",\"position_y\":\"");
                    json.Append((int)obstacles[i].myTransform.position.z + 1);

                    json.Append("\"},");
                }
            }
        }
        else
        {
            for (int i = 0; i < obstaclesData.Count; i++)
            {
                if (obstaclesData[i] != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"rubbish_id\":\"");
                    json.Append(obstaclesData[i].typeId);

                    json.Append("\",\"position_x\":\"");
                    // Data positions are floats appended as they are, so a fractional value keeps
                    // its decimals, unlike the truncated live positions.
                    json.Append(obstaclesData[i].position.x);
                    json.Append("\",\"position_y\":\"");
                    json.Append(obstaclesData[i].position.y);

                    json.Append("\"},");
                }
            }
        }
        //remove last ','
        if (json[json.Length - 1] == ',')
        {
            json.Remove(json.Length - 1, 1);
        }

        json.Append("]");//结束构建垃圾

        //构建装饰
        json.Append(",\"decorations\":[");

        if (decorations != null)
        {
            for (int i = 0; i < decorations.Count; i++)
            {
                if (decorations[i] != null && decorations[i].myTransform != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"decoration_id\":\"");
                    json.Append(decorations[i].typeId);

                    json.Append("\",\"position_x\":\"");
                    json.Append((int)decorations[i].myTransform.position.x + 1);
                    json.Append("\",\"position_y\":\"");
                    json.Append((int)decorations[i].myTransform.position.z + 1);

                    json.Append("\"},");
                }
            }
        }
        else
        {
            for (int i = 0; i < decorationData.Count; i++)
            {
                if (decorationData[i] != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"decoration_id\":\"");
                    json.Append(decorationData[i].typeId);

                    json.Append("\",\"position_x\":\"");
                    json.Append(decorationData[i].position.x);
                    json.Append("\",\"position_y\":\"");
                    json.Append(decorationData[i].position.y);

                    json.Append("\"},");
                }
            }
        }
        //remove last ','
        if (json[json.Length - 1] == ',')
        {
            json.Remove(json.Length - 1, 1);
        }
        json.Append("]");//结束构建装饰

        json.Append(",\"traps\":[");
        //构建陷阱
        if (traps != null)
        {
            for (int i = 0; i < traps.Count; i++)
            {
                if (traps[i] != null && traps[i].myTransform != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"trap_id\":\"");
                    json.Append(traps[i].typeId);

                    json.Append("\",\"level\":\"");
                    json.Append(traps[i].level);

                    json.Append("\",\"position_x\":\"");
                    json.Append((int)traps[i].myTransform.position.x + 1);
                    json.Append("\",\"position_y\":\"");
                    json.Append((int)traps[i].myTransform.position.z + 1);

                    // Every live trap is written as armed with the value 1.
                    json.Append("\",\"is_armed\":\"");
                    json.Append(1);

                    json.Append("\"},");
                }
            }
        }
        else
        {
            // Traps from stored data carry no is_armed field.
            for (int i = 0; i < trapsData.Count; i++)
            {
                if (trapsData[i] != null)
                {
                    json.Append("{");
                    json.Append("\"id\":\"");
                    json.Append(i);

                    json.Append("\",\"trap_id\":\"");
                    json.Append(trapsData[i].typeId);

                    json.Append("\",\"level\":\"");
                    json.Append(trapsData[i].level);

                    json.Append("\",\"position_x\":\"");
                    json.Append(trapsData[i].position.x);
                    json.Append("\",\"position_y\":\"");
                    json.Append(trapsData[i].position.y);

                    json.Append("\"},");
                }
            }
        }

        //构建结束
        //remove last ','
        if (json[json.Length - 1] == ',')
        {
            json.Remove(json.Length - 1, 1);
        }

        // Closes the traps array and the top-level object.
        json.Append("]}");


        return json.ToString();
    }
}
