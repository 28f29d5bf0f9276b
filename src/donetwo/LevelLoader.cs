/*
 * Turns one stored level into Unity scene objects and keeps their textures animated. The
 * constructor loads the level, table and palette data from the database, then builds one static
 * mine mesh with a submesh per texture pair, a quad for each wall, and GameObjects for placed
 * objects: skinned polymodels or billboards. Textures are decoded on demand and cached by resource
 * index. Each material subscribes to a UniRx observable for its texture slot, so writing a new
 * resource into a slot retextures every material on it. UpdateForFrame must run each frame to step
 * wall animations, effect clips and robot poses, and Shutdown disposes those subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using SQLite4Unity3d;
using UniRx;

namespace donetwo
{
    /// <summary>
    /// Holds all state for one loaded level. The constructor does all scene building, and there is
    /// no separate load step. The texture-slot observables, material caches and decoded-texture
    /// cache are shared between the constructor, the Register/Observe/Update methods and
    /// UpdateForFrame, and stay alive until Shutdown.
    /// </summary>
    public class LevelLoader
    {
        /// <summary>
        /// Serves two purposes: it scales every level-space position into world space, and it is
        /// the wall animation period in seconds. For example, a vertex at x = 10 lands at 2.0, and
        /// walls step one frame for every 0.2 s of deltaTime.
        /// </summary>
        public const float GlobalScalingFactor = 0.2f;
        /// <summary>
        /// The colour texture for one resource index, plus an Alpha8 mask. The mask is only created
        /// when the resource has the super-transparent flag; otherwise it is null.
        /// </summary>
        public class TextureResourcePair
        {
            public Texture2D m_rgbaTexture;
            public Texture2D m_superTransparencyMask;
        }

        /// <summary>
        /// Assigned only after the wall-animation override pass has edited the side texture
        /// numbers. The mine build, walls, objects and UpdateForFrame all read this through the
        /// field.
        /// </summary>
        public LevelData m_levelData;
        public TableFileData m_tableData;
        public Color32[] m_paletteData;
        public Database m_db;
        public Mesh m_billboardMesh;
        /// <summary>
        /// Keyed by wall index, with an entry for every wall. OPEN walls get an empty GameObject
        /// with no MeshFilter or MeshRenderer, so any code that fetches a renderer from here must
        /// skip them first.
        /// </summary>
        public Dictionary<int, GameObject> m_wallIndexToGameObject;

        /// <summary>
        /// Texture resource index mapped to its database row, filtered to the level's palette.
        /// InitializeTextureResources also adds a synthetic entry 0. ResolveTextureResourceObject
        /// fails for any index missing from this map.
        /// </summary>
        private Dictionary<int, TextureResourceFile> m_textureResourceToDatabaseRefMap;
        /// <summary>
        /// Decoded textures keyed by resource index. An entry is added once, after a successful
        /// decode, and is only removed by ShutdownTextureResources, so repeated resolves return the
        /// same pair instance.
        /// </summary>
        private Dictionary<int, TextureResourcePair> m_textureResourceIndexToTexture;

        /// <summary>
        /// Holds an update action per mine texture slot, but only while that slot's observable is
        /// connected. The action is added inside the Create callback and removed by its dispose
        /// callback; UpdateMineTextureIndexToNewTextureResourceIndex checks this map to choose
        /// between notifying subscribers and writing the table directly.
        /// </summary>
        private Dictionary<int, Action<int> > m_mapMineTextureIndexToTextureResourceUpdatedAction;
        /// <summary>
        /// One shared observable per mine texture slot. Every material on the same slot reuses it,
        /// so they share a single connection and a single update action.
        /// </summary>
        private Dictionary<int, IObservable<TextureResourcePair> > m_mapMineTextureIndexToTextureResourceObservable;
        /// <summary>
        /// The last pair pushed for each mine slot, overwritten on every emission from that slot.
        /// </summary>
        private Dictionary<int, TextureResourcePair> m_mapMineTextureIndexToCurrentTextureResource;

        /// <summary>
        /// These three maps mirror the mine-slot maps above, but are keyed by index into
        /// m_tableData.ObjBitmaps and serve polymodel materials.
        /// </summary>
        private Dictionary<int, Action<int> > m_mapObjectTextureIndexToTextureResourceUpdatedAction;
        private Dictionary<int, IObservable<TextureResourcePair> > m_mapObjectTextureIndexToTextureResourceObservable;
        private Dictionary<int, TextureResourcePair> m_mapObjectTextureIndexToCurrentTextureResource;

        /// <summary>
        /// Mine materials keyed by the raw (tmap, encoded tmap2) pair, with rotation bits included.
        /// Mine submeshes and wall quads with the same pair get the same Material instance.
        /// </summary>
        private Dictionary<TmapPair, ManagedMaterialData> m_registeredMineTexturePairToMaterial;
        /// <summary>
        /// Object materials keyed by the caller's raw texture index, before any modulo reduction.
        /// </summary>
        private Dictionary<int, ManagedMaterialData> m_registeredObjectTextureToMaterial;

        /// <summary>
        /// Robot objects keyed by their index in the level's object array. UpdateForFrame poses
        /// each of them every frame.
        /// </summary>
        private Dictionary<int, GameObject> m_liveRobots;

        /// <summary>
        /// One frame counter shared by all animated walls. Each wall takes it modulo its own clip
        /// length, so clips of different lengths stay in step with the same clock.
        /// </summary>
        private int wallAnimFrameIndex;
        /// <summary>
        /// Seconds left until wallAnimFrameIndex next advances. It can go negative only inside
        /// UpdateForFrame's catch-up loop.
        /// </summary>
        private float wallAnimFrameTimeLeft;

        /// <summary>
        /// Order matters here. The palette must exist before CreatePolymodel reads m_paletteData.
        /// InitializeTextureResources must run before any texture is resolved. m_levelData and
        /// m_tableData must be assigned before the mine build and RegisterMineMaterial read them. A
        /// null database throws ArgumentNullException before any query runs.
        /// </summary>
        public LevelLoader(int db_id, Database _db, Shader shaderSingleTMap, Shader shaderDoubleTMap, Shader shaderVertColorNoTMap)
        {
            m_textureResourceIndexToTexture = new Dictionary<int, LevelLoader.TextureResourcePair>();

            m_mapMineTextureIndexToTextureResourceUpdatedAction = new Dictionary<int, Action<int> >();
            m_mapMineTextureIndexToTextureResourceObservable = new Dictionary<int, IObservable<TextureResourcePair> >();

            m_mapMineTextureIndexToCurrentTextureResource = new Dictionary<int, TextureResourcePair>();

            m_mapObjectTextureIndexToTextureResourceUpdatedAction = new Dictionary<int, Action<int> >();
            m_mapObjectTextureIndexToTextureResourceObservable = new Dictionary<int, IObservable<TextureResourcePair> >();

            m_mapObjectTextureIndexToCurrentTextureResource = new Dictionary<int, TextureResourcePair>();

            m_registeredMineTexturePairToMaterial = new Dictionary<TmapPair, ManagedMaterialData>();
            m_registeredObjectTextureToMaterial = new Dictionary<int, ManagedMaterialData>();

            m_liveRobots = new Dictionary<int, GameObject>();

            // The timer starts at one full period, so the first wall frame advance comes after 0.2
            // s of accumulated deltaTime.
            wallAnimFrameTimeLeft = GlobalScalingFactor;

            if(_db == null)
            {
                throw new ArgumentNullException();
            }
            m_db = _db;

            // If no row has this id, DefaultIfEmpty().FirstOrDefault() yields null, and the
            // dereference on the next line throws NullReferenceException.
            var levelDbFile = m_db.Table<LevelFileInfo>().Where(l => l.Id == db_id).DefaultIfEmpty().FirstOrDefault();
            // The row holds CLZF2-compressed bytes. They are decompressed, decoded as UTF-8 text
            // and deserialized from XML into LevelData.
            var levelData = XmlExt.Deserialize<LevelData>( Encoding.UTF8.GetString( CLZF2.Decompress(levelDbFile.CompressedXmlData) ) );
            Debug.Log(string.Format("Oooh looks like {0} for Descent {1}", levelData.Data.LevelName, levelDbFile.DescentVersion));

            // The table data is chosen by the level's DescentVersion, so every level with the same
            // version uses the same table row.
            var tableDbFile = m_db.Table<TableFileInfo>().Where(l => l.DescentVersion == levelDbFile.DescentVersion).DefaultIfEmpty().FirstOrDefault();
            var tableData = XmlExt.Deserialize<TableFileData>( Encoding.UTF8.GetString( CLZF2.Decompress(tableDbFile.CompressedXmlData) ) );
            Debug.Log(string.Format("Descent {0} table data loaded ({1} textures among many other things)", tableDbFile.DescentVersion, tableData.NumTextures));

            Debug.Log(string.Format("Looking for palette file {0}", levelData.PaletteFilename));
            // Both sides are lowercased, once here and once in the query, so the palette filename
            // match ignores case.
            var paletteFilenameLower = levelData.PaletteFilename.ToLowerInvariant();


            var paletteResult = m_db.Table<HogFileItem>().Where(hfi => hfi.Filename.ToLower() == paletteFilenameLower).DefaultIfEmpty().FirstOrDefault();
            Debug.Log(string.Format("It uses the palette {0} which is Hog DB id {1}", paletteResult.Filename, paletteResult.Id));

            // The palette has 256 entries with 3 bytes each, so the decompressed blob must hold at
            // least 768 bytes or the loop below goes past its end.
            m_paletteData = new Color32[256];
            {
                byte[] decompData = CLZF2.Decompress(paletteResult.CompressedData);
                for(int i = 0; i != 256; ++i)
                {
                    var id = i*3;
                    // Each channel byte is multiplied by 4 and cast back to byte. A stored 63
                    // becomes 252, while a stored 64 would wrap to 0.
                    m_paletteData[i].r = (byte)(decompData[id] * 4);
                    m_paletteData[i].g = (byte)(decompData[id+1] * 4);
                    m_paletteData[i].b = (byte)(decompData[id+2] * 4);
                    // Palette index 255 is the only fully transparent entry; every other index
                    // gets alpha 255.
                    m_paletteData[i].a = (byte)(i==255 ? 0 : 255);
                }
            }


            // Handle wall animations by faking an override of the tmap number
            for(int i=0; i!=levelData.Mine.Segments.Length; ++i)
            {
                var seg = levelData.Mine.Segments[i];
                for(int j=0; j!=Constants.MAX_SIDES_PER_SEGMENT; ++j)
                {
                    // A WallIndex of -1 means the side has no wall, and a ClipNum of -1 means the
                    // wall has no animation.
                    if(seg.Sides[j].WallIndex != -1)
                    {
                        if(levelData.Data.Walls[seg.Sides[j].WallIndex].ClipNum != -1)
                        {
                            int wallIdx = seg.Sides[j].WallIndex;
                            int animClipNum = levelData.Data.Walls[wallIdx].ClipNum;
                            // Only clips flagged Background replace the base texture. They set
                            // TmapNum to frame 0 and clear TmapNum2, so the wall is built
                            // single-textured. Clips without the flag leave the side untouched
                            // here, and UpdateForFrame later animates them through TmapNum2.
                            if( (tableData.WallAnims[animClipNum].Flags & (int)(tmapInfoClFlags.Background)) != 0)
                            {
                                seg.Sides[j].TmapNum = tableData.WallAnims[animClipNum].Frames[0];
                                seg.Sides[j].TmapNum2 = 0;
                            }
                        }
                    }
                }
            }


            // Must run before the wall-animation preload and before the first material is
            // registered. Both end up in ResolveTextureResourceObject, which reads the reference
            // map built here.
            InitializeTextureResources(levelDbFile.DescentVersion, paletteResult.Id);

            m_levelData = levelData;
            m_tableData = tableData;
            m_wallIndexToGameObject = new Dictionary<int, GameObject>();

            // The billboard is one quad from -1 to 1 in X and Y at z = 0, shared by every VCLIP
            // object. The top-left corner gets UV (0,0) and the bottom-right gets (1,1). It is
            // drawn as two triangles over corners 0-2-1 and 0-3-2.
            m_billboardMesh = new Mesh();
            {
                var billVerts = new Vector3[4];
                var billUvs = new Vector2[4];
                billVerts[0] = new Vector3(-1,  1, 0);
                billUvs[0] = new Vector2(0, 0);
                billVerts[1] = new Vector3( 1,  1, 0);
                billUvs[1] = new Vector2(1, 0);
                billVerts[2] = new Vector3( 1,  -1, 0);
                billUvs[2] = new Vector2(1, 1);
                billVerts[3] = new Vector3(-1, -1, 0);
                 billUvs[3] = new Vector2(0, 1);

                var billTriangles = new int[6];
                billTriangles[0] = 0;
                billTriangles[1] = 2;
                billTriangles[2] = 1;
                billTriangles[3] = 0;
                billTriangles[4] = 3;
                billTriangles[5] = 2;

                m_billboardMesh.vertices = billVerts;
                m_billboardMesh.uv = billUvs;
                m_billboardMesh.triangles = billTriangles;
            }

            Debug.Log("Building mine mesh");

            // For each of the six side numbers, this lists which four of the segment's eight
            // corners form the face. The order matches the side's four UVLs, and mine faces and
            // wall quads both use this table so their corners line up.
            int[,] vertSelector = new int[6,4];

// Face 3->4 normal is up
            vertSelector[0,0] = 7;
            vertSelector[0,1] = 6;
            vertSelector[0,2] = 2;
            vertSelector[0,3] = 3;

// Face 0->5 is left
            vertSelector[1,0] = 0;
            vertSelector[1,1] = 4;
            vertSelector[1,2] = 7;
            vertSelector[1,3] = 3;

// Face 0->1 is forward
            vertSelector[2,0] = 0;
            vertSelector[2,1] = 1;
            vertSelector[2,2] = 5;
            vertSelector[2,3] = 4;

// Face 2->6 is right
            vertSelector[3,0] = 2;
            vertSelector[3,1] = 6;
            vertSelector[3,2] = 5;
            vertSelector[3,3] = 1;

// Face 7->4 is down
            vertSelector[4,0] = 4;
            vertSelector[4,1] = 5;
            vertSelector[4,2] = 6;
            vertSelector[4,3] = 7;

// Face 3->0 is back
            vertSelector[5,0] = 3;
            vertSelector[5,1] = 2;
            vertSelector[5,2] = 1;
            vertSelector[5,3] = 0;


            // The static root that holds the combined mine mesh, its collider and, as children,
            // the wall objects.
            var mineGo = new GameObject("Mine");
            mineGo.isStatic = true;

            // MeshFilter, MeshRenderer, MeshCollider
            var mineMeshFilter = mineGo.AddComponent<MeshFilter>();
            var mineMeshRenderer = mineGo.AddComponent<MeshRenderer>();
            var mineMeshCollider = mineGo.AddComponent<MeshCollider>();

            // Need a mesh
            var mineMesh = mineMeshFilter.sharedMesh;
            if(mineMesh == null)
            {
                mineMeshFilter.mesh = new Mesh();
                mineMesh = mineMeshFilter.sharedMesh;
            }


            // Time to build the polygon meshes and pair up
            // textures with indices and all that

            // We wish to construct Vector3 vertex, int triangle, Vector2 UVL arrays.
            // They can then be shoved into a Mesh.
            // Vertices are keyed on (mine vert id, side idx, U, V), deduped
            // at that level to build the vertices list which is then passed to the API.
            // The polys go onto lists which are associated with texture ids. Each list
            // becomes a sub-array to the indices array which is relayed into the API.

            Func<List<Vector3>, List<Vector2>, Func<FaceVertex, int>> MakeFaceVertMapDeduper = (List<Vector3> posDataStore, List<Vector2> uvDataStore) =>
            {
                var faceVertMap = new Dictionary<FaceVertex, int>();
                return (FaceVertex fv) =>
                {
                    int idx;
                    // FaceVertex compares by value, so a vertex seen before on the same side
                    // reuses its index.
                    if (faceVertMap.TryGetValue(fv, out idx))
                    {
                        return idx;
                    }
                    // The index is the count before the insert, so indices are dense from 0
                    // upward. The first new vertex gets 0 and makes posDataStore.Count equal 1.
                    idx = faceVertMap.Count;
                    faceVertMap.Add(fv, idx);


                    // Reads m_levelData, which is assigned earlier in the constructor; this
                    // closure must not run before that assignment.
                    var posValue = m_levelData.Mine.Vertices[fv.m_globalVertPosIdx];
                    posDataStore.Add(new Vector3(posValue.x*GlobalScalingFactor, posValue.y*GlobalScalingFactor, posValue.z*GlobalScalingFactor));
                    uvDataStore.Add(new Vector2(fv.m_u, fv.m_v));
                    return idx;
                };
            };

            var posData = new List<Vector3>();
            var uvData = new List<Vector2>();
            var localFaceVertMapDeduper = MakeFaceVertMapDeduper( posData, uvData );
            // Maps each texture pair to its triangle index list. Both the SetTriangles loop and
            // the material loop walk this same dictionary without changing it, so submesh i and
            // material i refer to the same pair.
            var mineSubmeshTrianglesByTmaps = new Dictionary<TmapPair, List<int>>();

            Func<int,int,List<int>> mineTriangleListForTmapPair = (int tmap, int tmap2) =>
            {
                // TmapPair compares by value, so every side with this pair shares one list.
                var tmapPair = new TmapPair(tmap, tmap2);
                List<int> results;
                if(mineSubmeshTrianglesByTmaps.TryGetValue(tmapPair, out results))
                {
                    return results;
                }
                results = new List<int>();
                mineSubmeshTrianglesByTmaps.Add(tmapPair, results);
                return results;
            };


            for(int segnum=0; segnum < m_levelData.Mine.Segments.Length; ++segnum)
            {
                var seg = m_levelData.Mine.Segments[segnum];
                for(int side=0; side!=Constants.MAX_SIDES_PER_SEGMENT; ++side)
                {
                    // Only solid faces go into the mine mesh: sides with no child segment and no
                    // wall. Open connections are skipped, and walled sides are drawn as separate
                    // quads further down.
                    if(seg.Children[side] == -1 && seg.Sides[side].WallIndex == -1)
                    {
                        // Determine the appropriate triangle list to populate...
                        var triList = mineTriangleListForTmapPair( seg.Sides[side].TmapNum, seg.Sides[side].TmapNum2 );

                        // Splits the quad as a fan from corner 0. faceTri 0 uses corners 0,1,2 and
                        // faceTri 1 uses corners 0,2,3, each taking that corner's own UVL.
                        for(int faceTri = 0; faceTri!=2; ++faceTri)
                        {
                            int off0 = 0;
                            int off1 = faceTri+1;
                            int off2 = faceTri+2;

                            var fv0 = new FaceVertex(
                                seg.Verts[vertSelector[side,off0]],
                                side, // side
                                seg.Sides[side].UVLs[off0].u, seg.Sides[side].UVLs[off0].v
                            );

                            var fv1 = new FaceVertex(
                                seg.Verts[vertSelector[side,off1]],
                                side, // side
                                seg.Sides[side].UVLs[off1].u, seg.Sides[side].UVLs[off1].v
                            );

                            var fv2 = new FaceVertex(
                                seg.Verts[vertSelector[side,off2]],
                                side, // side
                                seg.Sides[side].UVLs[off2].u, seg.Sides[side].UVLs[off2].v
                            );


                            // Equal FaceVertex keys come back with the same index, so the second
                            // triangle reuses corners 0 and 2 from the first.
                            var i0 = localFaceVertMapDeduper( fv0 );
                            var i1 = localFaceVertMapDeduper( fv1 );
                            var i2 = localFaceVertMapDeduper( fv2 );

                            triList.Add(i0);
                            triList.Add(i1);
                            triList.Add(i2);
                        }
                    }
                }
            }

            // Clear runs first so that setting vertices cannot conflict with any index data the
            // mesh already holds.
            mineMesh.Clear();
            mineMesh.vertices = posData.ToArray();
            mineMesh.uv = uvData.ToArray();

            // There is one submesh per distinct texture pair. The index assigned to each pair
            // follows the dictionary's enumeration order.
            mineMesh.subMeshCount = mineSubmeshTrianglesByTmaps.Count;
            var submeshIndex = 0;
            foreach(var kvp in mineSubmeshTrianglesByTmaps)
            {
                mineMesh.SetTriangles(kvp.Value.ToArray(), submeshIndex);
                submeshIndex += 1;
            }

            // Assign the mesh to our MeshCollider
            mineMeshCollider.sharedMesh = mineMesh;
            mineMesh.RecalculateNormals();
            mineMesh.RecalculateBounds();
            mineMesh.Optimize();

            var mineMatList = new List<Material>();
            // Enumerates the same dictionary in the same order as the SetTriangles loop, so
            // material i lines up with submesh i.
            foreach(var kvp in mineSubmeshTrianglesByTmaps)
            {
                var tmap1 = kvp.Key.TMap1;
                var tmap2 = kvp.Key.TMap2;

                var mat = RegisterMineMaterial(shaderSingleTMap, shaderDoubleTMap, tmap1, tmap2);
                mineMatList.Add(mat);
            }


            mineMeshRenderer.materials = mineMatList.ToArray();
            mineMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mineMeshRenderer.receiveShadows = false;

            var wallsGo = new GameObject("Walls");
            wallsGo.transform.parent = mineGo.transform;

            // Every wall gets a named child GameObject and an entry in m_wallIndexToGameObject.
            // Only non-OPEN walls get a mesh and renderer.
            for(int i = 0, iC = m_levelData.Data.Walls.Length; i != iC; ++i)
            {
                var segnum = m_levelData.Data.Walls[i].Segnum;
                var sidenum = m_levelData.Data.Walls[i].Sidenum;

                // The wall's Segnum and Sidenum must be valid indices into the segment array and
                // the vertSelector table.
                var seg = m_levelData.Mine.Segments[segnum];

                var wallGo = new GameObject(string.Format("Wall[{0}]", i));
                wallGo.isStatic = true;

                wallGo.transform.parent = wallsGo.transform;

                if(m_levelData.Data.Walls[i].Type != (int)WallType.WallTypesOPEN)
                {
                    // Uses the same corner table as the mine faces, so the wall quad sits exactly
                    // over its side.
                    var v0idx = seg.Verts[vertSelector[sidenum,0]];
                    var v1idx = seg.Verts[vertSelector[sidenum,1]];
                    var v2idx = seg.Verts[vertSelector[sidenum,2]];
                    var v3idx = seg.Verts[vertSelector[sidenum,3]];
                    var v0 = m_levelData.Mine.Vertices[v0idx];
                    var v1 = m_levelData.Mine.Vertices[v1idx];
                    var v2 = m_levelData.Mine.Vertices[v2idx];
                    var v3 = m_levelData.Mine.Vertices[v3idx];


                    Vector3[] vertAry = new Vector3[4];
                    vertAry[0] = new Vector3(v0.x*GlobalScalingFactor, v0.y*GlobalScalingFactor, v0.z*GlobalScalingFactor);
                    vertAry[1] = new Vector3(v1.x*GlobalScalingFactor, v1.y*GlobalScalingFactor, v1.z*GlobalScalingFactor);
                    vertAry[2] = new Vector3(v2.x*GlobalScalingFactor, v2.y*GlobalScalingFactor, v2.z*GlobalScalingFactor);
                    vertAry[3] = new Vector3(v3.x*GlobalScalingFactor, v3.y*GlobalScalingFactor, v3.z*GlobalScalingFactor);

                    Vector2[] uvAry = new Vector2[4];
                    // UV j belongs to corner j, matching the vertAry order built above.
                    for(int j=0; j!=4; ++j)
                    {
                        uvAry[j] = new Vector2(seg.Sides[sidenum].UVLs[j].u, seg.Sides[sidenum].UVLs[j].v);
                    }

                    // Uses the same fan split as the mine faces: triangles 0,1,2 and 0,2,3.
                    int[] triAry = new int[6];
                    triAry[0] = 0;
                    triAry[1] = 1;
                    triAry[2] = 2;

                    triAry[3] = 0;
                    triAry[4] = 2;
                    triAry[5] = 3;

                    // setup mesh
                    var mf = wallGo.AddComponent<MeshFilter>();
                    var mr = wallGo.AddComponent<MeshRenderer>();

                    // Need a mesh
                    var mesh = mf.sharedMesh;
                    if(mesh == null)
                    {
                        mf.mesh = new Mesh();
                        mesh = mf.sharedMesh;
                    }
                    mesh.Clear();
                    mesh.vertices = vertAry;
                    mesh.uv = uvAry;
                    mesh.triangles = triAry;
                    mesh.RecalculateNormals();
                    mesh.RecalculateBounds();

                    // Walls share cached materials with the mine faces whenever the key matches.
                    mr.material = RegisterMineMaterial(shaderSingleTMap, shaderDoubleTMap, seg.Sides[sidenum].TmapNum, seg.Sides[sidenum].TmapNum2);
                    mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    mr.receiveShadows = false;
                }


                // Added for every wall, OPEN ones included, which keeps dictionary keys equal to
                // wall indices.
                m_wallIndexToGameObject.Add(i, wallGo);
            }


// Preload textures
{
// Selects animated walls with the same test UpdateForFrame uses: a clip number is set and the wall
// is not OPEN. This way every frame texture those walls can show is decoded here rather than on
// its first animated frame.
var wallIndicesWithAnims = m_wallIndexToGameObject.Select(kvp => kvp.Key).Where(wallIndex =>
{
    return m_levelData.Data.Walls[wallIndex].ClipNum != -1 && m_levelData.Data.Walls[wallIndex].Type != (int)WallType.WallTypesOPEN;
});


// Now to get the animations loaded up...
foreach( var wallIndex in wallIndicesWithAnims)
{
    int animClipNum = m_levelData.Data.Walls[wallIndex].ClipNum;
    var numFrames = m_tableData.WallAnims[animClipNum].NumFrames;

    // Clips without the Background flag animate TmapNum2. Their frame values are treated as
    // encoded tmap2 numbers, the same way UpdateForFrame treats them.
    bool isTmap2 = (tableData.WallAnims[animClipNum].Flags & (int)tmapInfoClFlags.Background)==0;

    // Distinct drops repeated frame numbers. ResolveTextureResourceObject would return the cached
    // pair for a repeat anyway.
    var frameTmapIndices = Enumerable.Range(0, numFrames).Select( (frameIndex) =>
    {
        return m_tableData.WallAnims[animClipNum].Frames[frameIndex];
    }).Distinct();

    foreach(var kTexIndex in frameTmapIndices)
    {
        var tIndex = kTexIndex;
        if(isTmap2)
        {
            // Keeps the low 14 bits and drops the top two, which RegisterMineMaterial reads as
            // orientation. For example, 0x4005 becomes 5.
            tIndex &= 0x3FFF;
        }
        // Out-of-range slot numbers wrap instead of throwing. With a 900-entry table, 905 becomes
        // 5. RegisterMineMaterial and UpdateForFrame apply the same reduction.
        if(tIndex >= m_tableData.TexturesIndices.Length)
        {
            tIndex = tIndex % m_tableData.TexturesIndices.Length;
        }

        // The frame value is a texture slot, so it is first mapped through TexturesIndices to a
        // resource index, and that resource is what gets decoded and cached.
        ResolveTextureResourceObject(m_tableData.TexturesIndices[tIndex]);
    }
}

// Preload object textures
{
// Gathers every frame of every effect clip. These values are already resource indices
// (UpdateEffectClip writes them into slots), so they go to the resolver directly.
var uniqueObjectTextureIndices = Enumerable.Range(0, m_tableData.NumEffects).SelectMany( eidx => {
    return m_tableData.eClipInfos[eidx].VClip.FrameIndices;
}).Distinct();

foreach(var objIdx in uniqueObjectTextureIndices)
{
    ResolveTextureResourceObject(objIdx);
}
}
}// End preload textures
            var objectsGo = new GameObject("Placed Objects");
            for(int i = 0, iC = m_levelData.Data.Objects.Length; i != iC; ++i)
            {
                GameObject go = null;
                // Only Polyobj and RT_VCLIP render types get an object. Every other render type
                // leaves go null and is skipped below.
                if(m_levelData.Data.Objects[i].RenderType == (int)ObjectInfo.RenderTypes.Polyobj)
                {
                    // The object is passed by ref from the array element, so CreatePolymodel reads
                    // the stored data directly.
                    go = CreatePolymodel(shaderSingleTMap, shaderVertColorNoTMap, levelDbFile.DescentVersion, ref m_levelData.Data.Objects[i] );
                }
                else if(m_levelData.Data.Objects[i].RenderType == (int)ObjectInfo.RenderTypes.RT_VCLIP)
                {
                    // RenderTypeInfo is nullable, and .Value throws InvalidOperationException if
                    // the VCLIP object carries no info.
                    var vClipInfo = (ObjectInfo.RenderTypeVClipInfo)(m_levelData.Data.Objects[i].RenderTypeInfo.Value);

                    go = new GameObject();
                    var mf = go.AddComponent<MeshFilter>();
                    var mr = go.AddComponent<MeshRenderer>();
                    var blobRender = go.AddComponent<DonetwoVClipBlobRender>();
                    mf.mesh = m_billboardMesh;


                    // Each VCLIP object gets its own Material instance. It is not placed in either
                    // registered material cache, so ShutdownMaterialManagement does not touch it.
                    mr.material = new Material(shaderSingleTMap);
                    mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    mr.receiveShadows = false;

                    blobRender.FrameTime = vClipInfo.FrameTime;
                    blobRender.FrameNum = vClipInfo.FrameNum;
                    blobRender.LevelLoader = this;
                    // The object size is converted to world units with the same scale factor as
                    // positions.
                    blobRender.Size = m_levelData.Data.Objects[i].Size * GlobalScalingFactor;
                    blobRender.VClipIndex = vClipInfo.VClipNum;
                }

                if(go == null)
                {
                    continue;
                }

                var desComponents = m_levelData.Data.Objects[i].Pos;

                var pos = new Vector3();
                pos.x = desComponents[0]*GlobalScalingFactor;
                pos.y = desComponents[1]*GlobalScalingFactor;
                pos.z = desComponents[2]*GlobalScalingFactor;

                // Need to transpose the orientation matrix
                var orientComponents = m_levelData.Data.Objects[i].Orient;
                // Stored components 0-2 fill column 0, 3-5 fill column 1 and 6-8 fill column 2, so
                // each stored row of three becomes a column of the Unity matrix.
                Matrix4x4 rot = Matrix4x4.identity;
                rot[0,0] = orientComponents[0];
                rot[1,0] = orientComponents[1];
                rot[2,0] = orientComponents[2];

                rot[0,1] = orientComponents[3];
                rot[1,1] = orientComponents[4];
                rot[2,1] = orientComponents[5];

                rot[0,2] = orientComponents[6];
                rot[1,2] = orientComponents[7];
                rot[2,2] = orientComponents[8];

                // QuaternionFromMatrix reads only the upper 3x3 block. The identity fourth row and
                // column set by Matrix4x4.identity do not affect the result.
                var rotQ = QuaternionFromMatrix(rot);

                go.transform.parent = objectsGo.transform;
                go.name = string.Format("Obj[{0}]", i);
                go.transform.position = pos;
                go.transform.rotation = rotQ;


                // Only objects whose Type is Robot are recorded. Those are the objects
                // UpdateForFrame re-poses each frame through SetRobotAnimState.
                if(m_levelData.Data.Objects[i].Type == (sbyte)ObjectInfo.Types.Robot)
                {
                    m_liveRobots.Add(i, go);
                }
            }

        }


        // Loads texture reference data against the relevant palette.
        // Meant to be called at start
        private void InitializeTextureResources(int descentVersion, int paletteFileHogFileIndex)
        {
            Debug.Log("Loading texture resource reference array for palette");
            // ToDictionary throws ArgumentException if this palette has two rows with the same
            // TextureResIndex.
            m_textureResourceToDatabaseRefMap =
                m_db.Table<TextureResourceFile>()
                .Where(r => r.PaletteFileHogFileIndex == paletteFileHogFileIndex)
                .ToDictionary(r => r.TextureResIndex);
            Debug.Log(string.Format("{0} texture resource references loaded", m_textureResourceToDatabaseRefMap.Count));

            // Create bogus TextureResourceFile to handle index 0
            var trf = new TextureResourceFile();
            // Add throws if the database already holds index 0 for this palette. The entry is
            // added before its fields are filled; this works because the map stores a reference to
            // the object.
            m_textureResourceToDatabaseRefMap.Add(0, trf);
            trf.AverageColorARGB = 0xff808080;
            trf.DescentVersion = descentVersion;
            trf.DFlags = 0;
            trf.Flags = 0;
            // 64x64 matches the size of the random RGB data ResolveTextureResourceObject generates
            // for index 0, so numPixels equals the generated pixel count.
            trf.Height = 64;
            trf.Id = 0;
            trf.Name = "bogus";
            trf.PaletteFileHogFileIndex = -1;
            trf.PixelDataHash = 0;
            trf.RawPigFileId = -1;
            trf.RawPixelDataHash = 0;
            trf.TextureResIndex = 0;
            trf.Width = 64;
        }

        /// <summary>
        /// Empties both caches but does not destroy the textures. After this call, resolving any
        /// index, including 0, fails with KeyNotFoundException.
        /// </summary>
        private void ShutdownTextureResources()
        {
            m_textureResourceIndexToTexture.Clear();
            m_textureResourceToDatabaseRefMap.Clear();
        }

        /// <summary>
        /// A cache hit returns the same pair instance as before. On a miss, the method decodes the
        /// resource's pixels into a point-filtered texture, plus an Alpha8 mask when the
        /// super-transparent flag is set, then caches the pair. An unknown index is logged, and the
        /// dictionary indexer then throws KeyNotFoundException.
        /// </summary>
        public TextureResourcePair ResolveTextureResourceObject(int tmapResourceIndex)
        {
            TextureResourcePair cachedPair;
            if(m_textureResourceIndexToTexture.TryGetValue(tmapResourceIndex, out cachedPair))
            {
                return cachedPair;
            }

            TextureResourceFile textureResourceData;
            if(!m_textureResourceToDatabaseRefMap.TryGetValue(tmapResourceIndex, out textureResourceData))
            {
                Debug.LogError(string.Format("{0} is not in m_textureResourceToDatabaseRefMap", tmapResourceIndex));
                textureResourceData = m_textureResourceToDatabaseRefMap[tmapResourceIndex];// Forcing an error by asking for what we don't have
            }

            ResourceDataBlob pixDataBlob;

            // Index 0 has no stored pixels, so 64x64 random RGB bytes are generated and
            // compressed. This lets them flow through the same decompress path as real data, and
            // since the result is cached, the noise is only made once.
            if(textureResourceData.TextureResIndex == 0)
            {
                // Not in the Hog file - let's just add a random-looking texture
                pixDataBlob = new ResourceDataBlob();
                pixDataBlob.Id = -1L;
                var w = 64;
                var h = 64;
                var rgbArray = new byte[w*h*3];
                var rand = new System.Random();
                for(int i=0; i!=w*h; ++i)
                {
                    var baseOffs = i*3;
                    // Next(255) returns values from 0 to 254.
                    rgbArray[baseOffs] = (byte)rand.Next(255);
                    rgbArray[1+baseOffs] = (byte)rand.Next(255);
                    rgbArray[2+baseOffs] = (byte)rand.Next(255);
                }
                pixDataBlob.CompressedData = CLZF2.Compress(rgbArray);
            }
            else
            {
                // Real pixel data is fetched by its content hash, not by resource index.
                pixDataBlob = m_db.GetResourceBlob(textureResourceData.PixelDataHash);
            }

            bool isTransparent = (textureResourceData.Flags & Constants.BM_FLAG_TRANSPARENT)==Constants.BM_FLAG_TRANSPARENT;
            bool hasSuperTMap = (textureResourceData.Flags & Constants.BM_FLAG_SUPER_TRANSPARENT)==Constants.BM_FLAG_SUPER_TRANSPARENT;

            // The byte layout depends on the flags. Transparent or super-transparent textures use
            // 4 bytes per pixel (a marker byte followed by R, G, B); all others use 3 bytes of
            // RGB.
            var decompressedPix = CLZF2.Decompress(pixDataBlob.CompressedData);
            int numPixels = textureResourceData.Width * textureResourceData.Height;
            var colors = new Color[numPixels];
            Color[] superColors = null;

            Texture2D resultTmapRGBA;

            Texture2D resultTmapSuperTmap = null;

            if(isTransparent || hasSuperTMap)
            {
                // Either flag requires an alpha channel, so ARGB32 is used instead of RGB24.
                resultTmapRGBA = new Texture2D((int)textureResourceData.Width, (int)textureResourceData.Height, TextureFormat.ARGB32, false);
                resultTmapRGBA.filterMode = FilterMode.Point;

                if(hasSuperTMap)
                {
                    resultTmapSuperTmap = new Texture2D((int)textureResourceData.Width, (int)textureResourceData.Height, TextureFormat.Alpha8, false);
                    resultTmapSuperTmap.filterMode = FilterMode.Point;

                    superColors = new Color[numPixels];
                }

                for(int i = 0; i < numPixels; ++i)
                {
                    var px = i*4;

                    var firstByte = decompressedPix[px];
                    var r = decompressedPix[px+1];
                    var g = decompressedPix[px+2];
                    var b = decompressedPix[px+3];

                    // A marker of 255 clears alpha only when the transparent flag is set. A
                    // texture with just the super flag keeps alpha 1 even for marker 255.
                    if(firstByte == 255 && isTransparent)
                    {
                        colors[i].a = 0.0f;
                    }
                    else
                    {
                        colors[i].a = 1.0f;
                    }

                    if(hasSuperTMap)
                    {
                        // A marker of 254 marks a hole in the super mask (alpha 0); every other
                        // pixel gets mask alpha 1. The mask's RGB is set to white, but the Alpha8
                        // format keeps only alpha.
                        if(firstByte == 254 && hasSuperTMap)
                        {
                            superColors[i].a = 0.0f;
                        }
                        else
                        {
                            superColors[i].a = 1.0f;
                        }
                        superColors[i].r = 1.0f;
                        superColors[i].g = 1.0f;
                        superColors[i].b = 1.0f;
                    }

                    // Multiplying by 1/255 maps bytes onto 0..1: 255 becomes 1.0 and 128 about
                    // 0.502.
                    colors[i].r = r * 0.003921569f;
                    colors[i].g = g * 0.003921569f;
                    colors[i].b = b * 0.003921569f;
                }
            }
            else
            {
                // The opaque path uses 3 bytes per pixel and an RGB24 texture with no mask.
                resultTmapRGBA = new Texture2D((int)textureResourceData.Width, (int)textureResourceData.Height, TextureFormat.RGB24, false);
                resultTmapRGBA.filterMode = FilterMode.Point;

                for(int i = 0; i < numPixels; ++i)
                {
                    var px = i*3;
                    var r = decompressedPix[px];
                    var g = decompressedPix[px+1];
                    var b = decompressedPix[px+2];

                    // We are 100% solid
                    colors[i].a = 1.0f;
                    colors[i].r = r * 0.003921569f;
                    colors[i].g = g * 0.003921569f;
                    colors[i].b = b * 0.003921569f;
                }
            }

            // Apply uploads the pixel array to the GPU. The texture's name comes from the resource
            // name, so it can be identified in the editor.
            resultTmapRGBA.SetPixels(colors);
            resultTmapRGBA.Apply();
            resultTmapRGBA.name = textureResourceData.Name;

            if(resultTmapSuperTmap != null)
            {
                resultTmapSuperTmap.SetPixels(superColors);
                resultTmapSuperTmap.Apply();
                resultTmapSuperTmap.name = textureResourceData.Name + " (ST)";
            }

            TextureResourcePair resultPair = new TextureResourcePair();
            resultPair.m_rgbaTexture = resultTmapRGBA;
            resultPair.m_superTransparencyMask = resultTmapSuperTmap;

            // The pair is cached only after decoding finishes, so an exception during decode
            // leaves nothing cached for this index.
            m_textureResourceIndexToTexture.Add(tmapResourceIndex, resultPair);

            return resultPair;
        }

        /// <summary>
        /// Returns one shared observable per mine texture slot. The first subscription connects it
        /// and runs the Create callback, which registers an update action and immediately emits the
        /// slot's current resource. When the last subscriber disposes, the cleanup removes the
        /// action and the cached observable, so the next call builds a new one.
        /// </summary>
        private IObservable<TextureResourcePair> ObserveMineTextureIndex(int textureIndex)
        {
            // Slot numbers must be below TexturesIndices.Length; RegisterMineMaterial reduces them
            // with modulo before calling.
            if(textureIndex >= m_tableData.TexturesIndices.Length)
            {
                throw new System.Exception(string.Format("Invalid textureIndex provided. Must be in the range of [0,{0})", m_tableData.TexturesIndices.Length));
            }

            IObservable<TextureResourcePair> resultObservable;
            // Reusing the cached observable means every material on this slot shares one
            // connection, and one update reaches all of them.
            if(m_mapMineTextureIndexToTextureResourceObservable.TryGetValue(textureIndex, out resultObservable))
            {
                return resultObservable;
            }

            resultObservable = Observable.Create<TextureResourcePair>(
                (observer) =>
                {
                    // Resolves the new resource, writes it back into the table slot so the table
                    // always matches what subscribers last received, records it, and then emits
                    // it.
                    Action<int> textureResourceUpdate = (int newTextureResourceIndex) =>
                    {
                        var texResPair = ResolveTextureResourceObject(newTextureResourceIndex);
                        m_tableData.TexturesIndices[textureIndex] = newTextureResourceIndex;
                        m_mapMineTextureIndexToCurrentTextureResource[textureIndex] = texResPair;
                        observer.OnNext(texResPair);
                    };

                    m_mapMineTextureIndexToTextureResourceUpdatedAction[textureIndex] = textureResourceUpdate;

                    // Emits once during connection so the first subscriber's material gets a
                    // texture immediately, without waiting for an update.
                    textureResourceUpdate( m_tableData.TexturesIndices[textureIndex] );

                    // Runs when the RefCount drops to zero. Once the action is removed,
                    // UpdateMineTextureIndexToNewTextureResourceIndex writes only to the table,
                    // and the next connection picks up that value.
                    return Disposable.Create(() =>
                    {
                        m_mapMineTextureIndexToTextureResourceUpdatedAction.Remove(textureIndex);
                        m_mapMineTextureIndexToTextureResourceObservable.Remove(textureIndex);
                    });
                }
            ).Publish().SendLastOnSubscribe().RefCount();

            // The earlier TryGetValue guarantees the key is absent, so Add cannot throw here.
            m_mapMineTextureIndexToTextureResourceObservable.Add(textureIndex, resultObservable);

            return resultObservable;
        }

        /// <summary>
        /// Works exactly like ObserveMineTextureIndex, except the slot indexes
        /// m_tableData.ObjBitmaps and the state lives in the object-slot maps.
        /// </summary>
        private IObservable<TextureResourcePair> ObserveObjectTextureIndex(int textureIndex)
        {
            if(textureIndex >= m_tableData.ObjBitmaps.Length)
            {
                throw new System.Exception(string.Format("Invalid textureIndex provided. Must be in the range of [0,{0})", m_tableData.ObjBitmaps.Length));
            }

            IObservable<TextureResourcePair> resultObservable;
            if(m_mapObjectTextureIndexToTextureResourceObservable.TryGetValue(textureIndex, out resultObservable))
            {
                return resultObservable;
            }

            resultObservable = Observable.Create<TextureResourcePair>(
                (observer) =>
                {
                    Action<int> textureResourceUpdate = (int newTextureResourceIndex) =>
                    {
                        var texResPair = ResolveTextureResourceObject(newTextureResourceIndex);
                        m_tableData.ObjBitmaps[textureIndex] = newTextureResourceIndex;
                        m_mapObjectTextureIndexToCurrentTextureResource[textureIndex] = texResPair;
                        observer.OnNext(texResPair);
                    };

                    m_mapObjectTextureIndexToTextureResourceUpdatedAction[textureIndex] = textureResourceUpdate;

                    textureResourceUpdate( m_tableData.ObjBitmaps[textureIndex] );

                    return Disposable.Create(() =>
                    {
                        m_mapObjectTextureIndexToTextureResourceUpdatedAction.Remove(textureIndex);
                        m_mapObjectTextureIndexToTextureResourceObservable.Remove(textureIndex);
                    });
                }
            ).Publish().SendLastOnSubscribe().RefCount();

            m_mapObjectTextureIndexToTextureResourceObservable.Add(textureIndex, resultObservable);

            return resultObservable;
        }

        /// <summary>
        /// If the slot is connected, the registered action resolves the resource, writes the table
        /// and notifies every subscribed material. If it is not connected, only the table entry
        /// changes, and the next connection emits the new value.
        /// </summary>
        public void UpdateMineTextureIndexToNewTextureResourceIndex(int textureIndex, int textureResource)
        {
            if(textureIndex >= m_tableData.TexturesIndices.Length)
            {
                throw new System.Exception(string.Format("Invalid textureIndex provided. Must be in the range of [0,{0})", m_tableData.TexturesIndices.Length));
            }


            Action<int> textureResourceUpdate;
            if(m_mapMineTextureIndexToTextureResourceUpdatedAction.TryGetValue(textureIndex, out textureResourceUpdate))
            {
                textureResourceUpdate(textureResource);
            }
            else
            {
                m_tableData.TexturesIndices[textureIndex] = textureResource;
            }
        }

        /// <summary>
        /// The object-slot counterpart of UpdateMineTextureIndexToNewTextureResourceIndex. It is
        /// called from UpdateEffectClip when a clip changes an object texture.
        /// </summary>
        public void UpdateObjectTextureIndexToNewTextureResourceIndex(int textureIndex, int textureResource)
        {
            if(textureIndex >= m_tableData.ObjBitmaps.Length)
            {
                throw new System.Exception(string.Format("Invalid textureIndex provided. Must be in the range of [0,{0})", m_tableData.ObjBitmaps.Length));
            }


            Action<int> textureResourceUpdate;
            if(m_mapObjectTextureIndexToTextureResourceUpdatedAction.TryGetValue(textureIndex, out textureResourceUpdate))
            {
                textureResourceUpdate(textureResource);
            }
            else
            {
                m_tableData.ObjBitmaps[textureIndex] = textureResource;
            }
        }

        /// <summary>
        /// Clears the maps without disposing anything. Shutdown disposes the material subscriptions
        /// first, and their cleanup callbacks remove entries from these same maps before this runs.
        /// </summary>
        private void ShutdownMineTextureIndexManagement()
        {
            m_mapMineTextureIndexToTextureResourceObservable.Clear();
            m_mapMineTextureIndexToTextureResourceUpdatedAction.Clear();
            m_mapMineTextureIndexToCurrentTextureResource.Clear();
        }
        private void ShutdownObjectTextureIndexManagement()
        {
            m_mapObjectTextureIndexToTextureResourceObservable.Clear();
            m_mapObjectTextureIndexToTextureResourceUpdatedAction.Clear();
            m_mapObjectTextureIndexToCurrentTextureResource.Clear();
        }


        /// <summary>
        /// With isTmap2 set, this assigns _Tmap2Tex and the super mask, and explicitly sets the
        /// mask to null when the pair has none so a previous mask is cleared. Otherwise only
        /// mainTexture is set, and any mask in the pair is ignored.
        /// </summary>
        public static void UpdateTextureOnMaterial(Material material, TextureResourcePair textureResourceData, bool isTmap2)
        {
            if(isTmap2)
            {
                material.SetTexture("_Tmap2Tex", textureResourceData.m_rgbaTexture);
                if(textureResourceData.m_superTransparencyMask != null)
                {
                    material.SetTexture("_Tmap2SuperTransMask", textureResourceData.m_superTransparencyMask);
                }
                else
                {
                    material.SetTexture("_Tmap2SuperTransMask", null);
                }
            }
            else
            {
                material.mainTexture = textureResourceData.m_rgbaTexture;
            }
        }

    /// <summary>
    /// Equals and GetHashCode agree with Compare, so as a dictionary key it matches by value.
    /// </summary>
    class TmapPair : IComparer<TmapPair>, IComparer
    {
        public int TMap1;
        public int TMap2;// May be encoded with rotation
        public TmapPair(int tmap)
        {
            TMap1 = tmap;
            TMap2 = 0;
        }
        public TmapPair(int tmap, int tmap2)
        {
            TMap1 = tmap;
            TMap2 = tmap2;
        }

        public int Compare(object x, object y)
        {
            return Compare((TmapPair)x, (TmapPair)y);
        }

        public override bool Equals(object obj)
        {
            return obj is TmapPair && Compare(this, (TmapPair)obj) == 0;
        }

        public override int GetHashCode()
        {
            // Equal pairs always hash equal, because both fields feed the hash and Compare matches
            // on both.
            return TMap1 * 65599 + TMap2;
        }

        /// <summary>
        /// Orders by TMap1 and then TMap2. For example, (3,0) comes before (3,5), which comes
        /// before (4,0).
        /// </summary>
        public int Compare(TmapPair x, TmapPair y)
        {
            if(object.ReferenceEquals(x, y))
            {
                return 0;
            }
            if(x.TMap1 < y.TMap1)
            {
                return -1;
            }
            if(x.TMap1 > y.TMap1)
            {
                return 1;
            }
            if(x.TMap2 < y.TMap2)
            {
                return -1;
            }
            if(x.TMap2 > y.TMap2)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Like TmapPair, this has value equality matching its comparer when used as a dictionary key.
    /// </summary>
    class FaceVertex : IComparer<FaceVertex>, IComparer
    {
        /// <summary>
        /// Index into the level's shared vertex array. The deduper reads the position from there
        /// when a key is first seen.
        /// </summary>
        public int m_globalVertPosIdx;
        public int m_sideIdx;
        public float m_u;
        public float m_v;

        public FaceVertex(int gvpos, int side, float u, float v)
        {
            m_globalVertPosIdx = gvpos;
            m_sideIdx = side;
            m_u = u;
            m_v = v;
        }

        public int Compare(object x, object y)
        {
            return Compare((FaceVertex)x, (FaceVertex)y);
        }

        public override bool Equals(object obj)
        {
            return obj is FaceVertex && Compare(this, (FaceVertex)obj) == 0;
        }

        public override int GetHashCode()
        {
            // Mixes all four fields that Compare also checks.
            return (m_globalVertPosIdx * 8 + m_sideIdx) ^ m_u.GetHashCode() ^ (m_v.GetHashCode() * 31);
        }

        /// <summary>
        /// Orders by vertex index, then side, then u, then v. Two keys are equal only when all four
        /// match exactly.
        /// </summary>
        public int Compare(FaceVertex x, FaceVertex y)
        {
            if(object.ReferenceEquals(x, y))
            {
                return 0;
            }
            if(x.m_globalVertPosIdx < y.m_globalVertPosIdx)
            {
                return -1;
            }
            if(x.m_globalVertPosIdx > y.m_globalVertPosIdx)
            {
                return 1;
            }

            if(x.m_sideIdx < y.m_sideIdx)
            {
                return -1;
            }
            if(x.m_sideIdx > y.m_sideIdx)
            {
                return 1;
            }

            if(x.m_u < y.m_u)
            {
                return -1;
            }
            if(x.m_u > y.m_u)
            {
                return 1;
            }
            if(x.m_v < y.m_v)
            {
                return -1;
            }
            if(x.m_v > y.m_v)
            {
                return 1;
            }

            return 0;
        }
    }

        /// <summary>
        /// Pairs a cached material with the subscription, or composite of subscriptions, that keeps
        /// its textures in sync with their slots.
        /// </summary>
        private class ManagedMaterialData
        {
            public IDisposable disposeObservation;
            public Material material;
        }

        /// <summary>
        /// Disposing each subscription lowers its slot observable's RefCount. When a count reaches
        /// zero, that slot's update action and observable are removed, and then both caches are
        /// emptied.
        /// </summary>
        private void ShutdownMaterialManagement()
        {
            foreach(var kvp in m_registeredMineTexturePairToMaterial)
            {
                kvp.Value.disposeObservation.Dispose();
                kvp.Value.disposeObservation = null;
            }
            m_registeredMineTexturePairToMaterial.Clear();

            foreach(var kvp in m_registeredObjectTextureToMaterial)
            {
                kvp.Value.disposeObservation.Dispose();
                kvp.Value.disposeObservation = null;
            }
            m_registeredObjectTextureToMaterial.Clear();
        }

        /// <summary>
        /// Order matters here: materials are disposed first so the slot cleanup callbacks run
        /// against populated maps. The slot maps and texture caches are cleared afterwards, and the
        /// billboard mesh reference is dropped.
        /// </summary>
        public void Shutdown()
        {
            m_billboardMesh = null;
            ShutdownMaterialManagement();
            ShutdownMineTextureIndexManagement();
            ShutdownObjectTextureIndexManagement();
            ShutdownTextureResources();
        }

        /// <summary>
        /// Returns the cached material for the raw pair if there is one. Otherwise it builds a
        /// single- or double-texture material and subscribes it to the slot observables. For
        /// example, (5, 0x8007) is keyed as given, observes slots 5 and 7, and gets a double
        /// material with _Angle equal to π.
        /// </summary>
        private Material RegisterMineMaterial(Shader shaderSingleTMap, Shader shaderDoubleTMap, int tmapIndex, int encodedTmap2Index = 0)
        {
            ManagedMaterialData managedMaterialData;

            var key = new TmapPair(tmapIndex, encodedTmap2Index);

            if(m_registeredMineTexturePairToMaterial.TryGetValue(key, out managedMaterialData))
            {
                return managedMaterialData.material;
            }
            // The top two bits of tmap2 carry orientation, so only the low 14 bits select a slot.
            // Both values are then wrapped into the table range to satisfy
            // ObserveMineTextureIndex's bounds check.
            int tmap1 = tmapIndex;
            int tmap2 = encodedTmap2Index & 0x3FFF;

            var maxTextures = m_tableData.TexturesIndices.Length;
            if(tmap1 >= maxTextures)
            {
                tmap1 = tmap1 % maxTextures;
            }
            if(tmap2 >= maxTextures)
            {
                tmap2 = tmap2 % maxTextures;
            }

            Material resultMaterial = null;
            IDisposable producedObservation = null;
            // The test uses the raw encoded value, so a side with tmap2 0 but rotation bits set,
            // such as 0x4000, still gets a double material showing slot 0 as its second texture.
            if(encodedTmap2Index == 0)
            {
                resultMaterial = new Material(shaderSingleTMap);
                resultMaterial.name = string.Format("SingleTmap[{0}]", tmap1);

                var tmapTextureIndexObservable = ObserveMineTextureIndex(tmap1);

                // The subscription emits right away, because connecting the observable pushes the
                // slot's current resource, so the material has a texture before it is returned.
                producedObservation = tmapTextureIndexObservable.Subscribe(
                    textureResourceData =>
                    {
                        UpdateTextureOnMaterial(resultMaterial, textureResourceData, false);
                    }
                );
            }
            else
            {
                resultMaterial = new Material(shaderDoubleTMap);
                // The name shows the raw encoded tmap2, rotation bits included, which differs from
                // the reduced slot actually observed.
                resultMaterial.name = string.Format("DoubleTmap[{0},{1}]", tmap1, encodedTmap2Index);

                float orient = 0.0f;
                switch(encodedTmap2Index & 0xC000)
                {
                case 0x0000:// Default orientation
                default:
                    orient = 0.0f;// 0 = 0, 1, 2, 3
                    break;
                // Rotations have counter clockwise positive orientation
                case 0x4000:// Rotate 90 degrees clockwise
                    orient = 0.5f * Mathf.PI;// 0 = 3, 0, 1, 2
                    break;
                case 0x8000:// Rotate 180 degrees clockwise
                    orient = 1.0f * Mathf.PI;// 0 = 2, 3, 0, 1
                    break;
                case 0xC000:// Rotate 270 degrees clockwise
                    orient = 1.5f * Mathf.PI;// 0 = 1, 2, 3, 0
                    break;
                }

                // _Angle is stored in radians and equals a quarter turn times the value of the top
                // two bits.
                resultMaterial.SetFloat("_Angle", orient);

                IObservable<TextureResourcePair> tmap1TextureIndexObservable = ObserveMineTextureIndex(tmap1);
                // The material keeps two subscriptions: slot tmap1 feeds the main texture and slot
                // tmap2 feeds _Tmap2Tex and its mask.
                var tmap1Disposable = tmap1TextureIndexObservable.Subscribe(
                    textureResourceData =>
                    {
                        UpdateTextureOnMaterial(resultMaterial, textureResourceData, false);
                    }
                );
                IObservable<TextureResourcePair> tmap2TextureIndexObservable = ObserveMineTextureIndex(tmap2);
                var tmap2Disposable = tmap2TextureIndexObservable.Subscribe(
                    textureResourceData =>
                    {
                        UpdateTextureOnMaterial(resultMaterial, textureResourceData, true);
                    }
                );

                // Combining them into one disposable lets ShutdownMaterialManagement release both
                // with a single Dispose.
                producedObservation = new CompositeDisposable(tmap1Disposable, tmap2Disposable);
            }

            managedMaterialData = new ManagedMaterialData();
            managedMaterialData.disposeObservation = producedObservation;
            managedMaterialData.material = resultMaterial;

            m_registeredMineTexturePairToMaterial.Add(key, managedMaterialData);
            return managedMaterialData.material;
        }

        /// <summary>
        /// The cache key is the raw index, while the observed slot is the reduced one. Two raw
        /// indices that wrap to the same slot get separate materials that share one observable.
        /// </summary>
        private Material RegisterObjectMaterial(Shader shaderSingleTMap, int tmapIndex)
        {
            ManagedMaterialData managedMaterialData;

            if(m_registeredObjectTextureToMaterial.TryGetValue(tmapIndex, out managedMaterialData))
            {
                return managedMaterialData.material;
            }

            int tmap1 = tmapIndex;
            var maxTextures = m_tableData.ObjBitmaps.Length;
            if(tmap1 >= maxTextures)
            {
                tmap1 = tmap1 % maxTextures;
            }

            Material resultMaterial = new Material(shaderSingleTMap);
            resultMaterial.name = string.Format("SingleTmap[{0}]", tmap1);

            var tmapTextureIndexObservable = ObserveObjectTextureIndex(tmap1);

            IDisposable producedObservation = tmapTextureIndexObservable.Subscribe(
                textureResourceData =>
                {
                    UpdateTextureOnMaterial(resultMaterial, textureResourceData, false);
                }
            );

            managedMaterialData = new ManagedMaterialData();
            managedMaterialData.disposeObservation = producedObservation;
            managedMaterialData.material = resultMaterial;

            m_registeredObjectTextureToMaterial.Add(tmapIndex, managedMaterialData);
            return managedMaterialData.material;
        }

        /// <summary>
        /// Poses a robot's bones for one animation state. States are stored per gun in blocks of
        /// N_ANIM_STATES, and the loop runs over guns 0 through NumGuns inclusive. For example, gun
        /// 2 with AS_FIRE reads block entry 2*5+2 = 12. Each joint entry sets the local rotation of
        /// one bone, and a later gun overwrites any bone an earlier gun set.
        /// </summary>
        public void SetRobotAnimState(int objNum, GameObject gameObj, int animState)
        {
            int objId = m_levelData.Data.Objects[objNum].ObjId;
            var numGuns = m_tableData.RobotInfos[objId].NumGuns;

            var skinRenderer = gameObj.GetComponent<SkinnedMeshRenderer>();
            for(int gun=0; gun <= numGuns; ++gun)
            {
                var realAnimState = gun*N_ANIM_STATES + animState;
                // Offset and NumJoints select a contiguous range of m_tableData.JointPositions for
                // this gun and state.
                var numJoints = m_tableData.RobotInfos[objId].AnimStates[realAnimState].NumJoints;
                var firstJoint = m_tableData.RobotInfos[objId].AnimStates[realAnimState].Offset;

                // Now select range implied by these indices in m_tableData.JointPositions

                for(int i=0; i < numJoints; ++i)
                {
                    var jnt = m_tableData.JointPositions[firstJoint + i];
                    var subindex = jnt.JointNum;
                    // Throws when the joint number has no matching bone in the renderer's bone
                    // array.
                    if(subindex >= skinRenderer.bones.Length)
                    {
                        throw new System.Exception("Unexpected");
                    }

                    var radBank = PolymodelInterpreter.AngleToRadian(jnt.AngleBank);
                    var radPitch = PolymodelInterpreter.AngleToRadian(jnt.AnglePitch);
                    var radHeading = PolymodelInterpreter.AngleToRadian(jnt.AngleHeading);

                    // Uses the same pitch/heading/bank conversion as the bind pose in
                    // CreatePolymodel, so a joint with all three angles at zero gives identity
                    // rotation.
                    var matrix4x4 = PolymodelInterpreter.ConvertAnimAngleToMatrix(radPitch, radHeading, radBank);

                    skinRenderer.bones[subindex].localRotation = QuaternionFromMatrix(matrix4x4);
                }

            }

        }

        /// <summary>
        /// One state shared by every robot. UpdateForFrame applies it to all live robots each
        /// frame.
        /// </summary>
        public int currentAnimState;
        /// <summary>
        /// Steps through states 0 to 4 and wraps to 0 after 4, logging the name of the state it
        /// lands on.
        /// </summary>
        public void NextAnimState()
        {
            currentAnimState += 1;
            if(currentAnimState == N_ANIM_STATES)
            {
                currentAnimState = 0;
            }

            switch(currentAnimState)
            {
            case AS_REST:
                Debug.Log("AS_REST");
                break;
            case AS_FIRE:
                Debug.Log("AS_FIRE");
                break;
            case AS_ALERT:
                Debug.Log("AS_ALERT");
                break;
            case AS_FLINCH:
                Debug.Log("AS_FLINCH");
                break;
            case AS_RECOIL:
                Debug.Log("AS_RECOIL");
                break;
            }
        }

        /// <summary>
        /// Each call does three things in order: it advances the shared wall clock and retextures
        /// the animated walls if it ticked, it steps every effect clip (which may push new
        /// resources into texture slots), and it re-poses every live robot with currentAnimState.
        /// </summary>
        public void UpdateForFrame(float deltaTime)
        {
            bool wallAnimFrameAdvanced = false;
            wallAnimFrameTimeLeft -= deltaTime;
            // The loop catches up when deltaTime is large. With 0.2 s left and deltaTime 0.5, the
            // timer goes -0.3, then -0.1, then 0.1, so the index advances twice and 0.1 s carries
            // over.
            while(wallAnimFrameTimeLeft <= 0.0f)
            {
                wallAnimFrameIndex += 1;
                wallAnimFrameTimeLeft += GlobalScalingFactor;
                wallAnimFrameAdvanced = true;
            }

            if(wallAnimFrameAdvanced)
            {
                // Uses the same filter as the constructor's preload, which also excludes OPEN
                // walls; those have no MeshRenderer for the lookup below.
                var animatedWalls = m_wallIndexToGameObject.Where(kvp =>
                {
                    return m_levelData.Data.Walls[kvp.Key].ClipNum != -1 && m_levelData.Data.Walls[kvp.Key].Type != (int)WallType.WallTypesOPEN;
                });

                foreach(var wallKvp in animatedWalls)
                {
                    int wallIndex = wallKvp.Key;
                    int animClipNum = m_levelData.Data.Walls[wallIndex].ClipNum;
                    int segnum = m_levelData.Data.Walls[wallIndex].Segnum;
                    int sidenum = m_levelData.Data.Walls[wallIndex].Sidenum;

                    int numFrames = m_tableData.WallAnims[animClipNum].NumFrames;
                    // Each clip takes the shared counter modulo its own length. With the counter
                    // at 7 and a 3-frame clip, frame 1 is shown.
                    int frame = wallAnimFrameIndex % numFrames;
                    int frameTmap = m_tableData.WallAnims[animClipNum].Frames[frame];

                    bool isTmap2 = (m_tableData.WallAnims[animClipNum].Flags & (int)tmapInfoClFlags.Background)==0;

                    // Writes the frame into the side data using the same flag rule as the
                    // constructor override. Background clips change TmapNum, and all others change
                    // TmapNum2.
                    if(isTmap2)
                    {
                        m_levelData.Mine.Segments[segnum].Sides[sidenum].TmapNum2 = frameTmap;
                    }
                    else
                    {
                        m_levelData.Mine.Segments[segnum].Sides[sidenum].TmapNum = frameTmap;
                    }

                    // Uses the same mask and wrap as the preload, so this resource is normally
                    // already in the decoded-texture cache.
                    int tIndex = frameTmap;
                    if(isTmap2)
                    {
                        tIndex &= 0x3FFF;
                    }
                    if(tIndex >= m_tableData.TexturesIndices.Length)
                    {
                        tIndex = tIndex % m_tableData.TexturesIndices.Length;
                    }
                    int textureResourceIndex = m_tableData.TexturesIndices[tIndex];

                    var texResPair = ResolveTextureResourceObject(textureResourceIndex);
                    var wallRenderer = wallKvp.Value.GetComponent<MeshRenderer>();
                    // Changes the texture on the cached, shared material directly. Every mine face
                    // or wall registered with the same TmapPair key shows the change, and a later
                    // emission from that material's slot subscription sets its texture again.
                    UpdateTextureOnMaterial(wallRenderer.sharedMaterial, texResPair, isTmap2);
                }
            }

            foreach(var effectIndex in Enumerable.Range(0, m_tableData.NumEffects))
            {
                // Passed by ref so that TimeLeft and FrameCount persist in the table array between
                // frames.
                UpdateEffectClip(ref m_tableData.eClipInfos[effectIndex], deltaTime);
            }

            foreach(var robotKvp in m_liveRobots)
            {
                var objNum = robotKvp.Key;
                var go = robotKvp.Value;

                SetRobotAnimState(objNum, go, currentAnimState);
            }
        }

        /// <summary>
        /// Recovers a quaternion from the upper 3x3 rotation block. Each component's magnitude
        /// comes from sums of the diagonal, and the off-diagonal differences choose the signs of x,
        /// y and z. For the identity matrix, w is 1 and x, y, z are 0; w is always returned
        /// non-negative.
        /// </summary>
        public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
        {
            var q = new Quaternion();
            q.w = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f + m[0,0] + m[1,1] + m[2,2])) * 0.5f;
            q.x = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f + m[0,0] - m[1,1] - m[2,2])) * 0.5f;
            q.y = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - m[0,0] + m[1,1] - m[2,2])) * 0.5f;
            q.z = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - m[0,0] - m[1,1] + m[2,2])) * 0.5f;
            q.x *= Mathf.Sign(q.x * (m[2,1] - m[1,2]));
            q.y *= Mathf.Sign(q.y * (m[0,2] - m[2,0]));
            q.z *= Mathf.Sign(q.z * (m[1,0] - m[0,1]));
            return q;
        }

        /// <summary>
        /// Advances a clip by at most one frame per call. If it is overdue, TimeLeft stays negative
        /// after adding one FrameTime. For example, with FrameTime 0.1, TimeLeft 0.05 and deltaTime
        /// 0.3, TimeLeft becomes -0.15 after one step, so the next call steps again. The new
        /// frame's resource index is then pushed into the wall slot and the object slot, for each
        /// one that is set (non-negative).
        /// </summary>
        private void UpdateEffectClip(ref EClipInfo eclip, float deltaTime)
        {
            eclip.TimeLeft -= deltaTime;
            if(eclip.TimeLeft > 0.0f)
            {
                return;
            }

            eclip.TimeLeft += eclip.VClip.FrameTime;
            eclip.FrameCount += 1;
            // Wraps the frame so it stays inside FrameIndices. With 4 frames, frame 3 goes to 0.
            eclip.FrameCount = eclip.FrameCount % eclip.VClip.NumFrames;

            int textureResourceIndex = eclip.VClip.FrameIndices[eclip.FrameCount];

            if(eclip.ChangingWallTexture >= 0)
            {
                // Goes through the update method, so subscribed materials are notified. An
                // unconnected slot just has its table entry changed.
                UpdateMineTextureIndexToNewTextureResourceIndex(eclip.ChangingWallTexture, textureResourceIndex);
            }
            if(eclip.ChangingObjectTexture >= 0)
            {
                UpdateObjectTextureIndexToNewTextureResourceIndex(eclip.ChangingObjectTexture, textureResourceIndex);
            }
        }

        /// <summary>
        /// Returns null for anything that is not a Polyobj. Otherwise it looks up the model in the
        /// table by ModelNum and builds it with the object's own joint angles.
        /// </summary>
        private GameObject CreatePolymodel(Shader shaderSingleTMap, Shader shaderVertColorNoTMap, int descentVersion, ref ObjectInfo objInfo)
        {
            if(objInfo.RenderType != (int)ObjectInfo.RenderTypes.Polyobj)
            {
                return null;
            }

            var polymodelInfo = (ObjectInfo.RenderTypePolymodelInfo)(objInfo.RenderTypeInfo.Value);
            var animAngles = polymodelInfo.AnimAngles;
            int modelNum = polymodelInfo.ModelNum;

            return CreatePolymodel(shaderSingleTMap, shaderVertColorNoTMap, descentVersion, ref m_tableData.PolymodelInfos[modelNum], animAngles);
        }

        /// <summary>
        /// The interpreter walks the model's bytecode in its constructor, and GetMesh then fills
        /// localTmaps so that entry i is submesh i's texture. Entry -1 gets a new vertex-colour
        /// material; any other entry goes through ObjBitmapPtrs to an ObjBitmaps slot with a
        /// registered, observed material. Bones are then created from the submodel tree.
        /// </summary>
        private GameObject CreatePolymodel(Shader shaderSingleTMap, Shader shaderVertColorNoTMap, int descentVersion, ref PolymodelInfo polymodel, ObjectInfo.RenderTypePolymodelInfo.AngleVec[] animAngles)
        {
            var interpreter = new PolymodelInterpreter(ref polymodel);
            var localTmaps = new List<int>();

            var polymodelGo = new GameObject("Polymodel");
            var meshFilter = polymodelGo.AddComponent<MeshFilter>();
            var mesh = interpreter.GetMesh(localTmaps, m_paletteData, descentVersion);
            meshFilter.sharedMesh = mesh;

            var skinRenderer = polymodelGo.AddComponent<SkinnedMeshRenderer>();

            var matList = new List<Material>();
            for(int i=0; i < localTmaps.Count; ++i)
            {
                int localTmap = localTmaps[i];
                if(localTmap == -1)
                {
                    var vertColorMaterial = new Material(shaderVertColorNoTMap);
                    vertColorMaterial.name = "VertexColorOnly";
                    matList.Add(vertColorMaterial);
                }
                else
                {
                    int objBitmapPtrIndex = polymodel.FirstTexture + localTmap;
                    // ObjBitmapPtrs converts the model-local texture number, offset by
                    // FirstTexture, into the ObjBitmaps slot that RegisterObjectMaterial observes.
                    int objTextureIndex = (int)m_tableData.ObjBitmapPtrs[objBitmapPtrIndex];
                    var mat = RegisterObjectMaterial(shaderSingleTMap, objTextureIndex);
                    matList.Add(mat);
                }
            }

            skinRenderer.materials = matList.ToArray();
            skinRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            skinRenderer.receiveShadows = false;

            var bones = interpreter.Bones;
            int numBones = bones.Length;
            // The interpreter creates one bone per submodel, so the two counts must match.
            if(numBones != polymodel.NumModels)
            {
                throw new System.Exception(string.Format("Unexpected number of submodels. Expected {0}, got {1}", polymodel.NumModels, numBones));
            }

            var boneTransforms = new Transform[numBones];
            // All bone Transforms are created before any parenting, because a bone's parent is
            // referenced by index and may come after it in the array.
            for(int i=0; i < numBones; ++i)
            {
                boneTransforms[i] = new GameObject(string.Format("Bone{0}", i)).transform;
            }

            for(int i=0; i < numBones; ++i)
            {
                int parent = polymodel.SubmodelParents[i];
                if(parent == -1)
                {
                    boneTransforms[i].parent = polymodelGo.transform;
                }
                else
                {
                    boneTransforms[i].parent = boneTransforms[parent];
                }
                // Each submodel's starting rotation comes from the object's animAngles entry for
                // that submodel, so animAngles needs at least NumModels entries.
                boneTransforms[i].localRotation = QuaternionFromMatrix(PolymodelInterpreter.ConvertAnimAngleToMatrix(animAngles[i]));
                // LocalOffset was already scaled by GlobalScalingFactor in the interpreter's
                // constructor.
                boneTransforms[i].localPosition = bones[i].LocalOffset;
            }

            skinRenderer.bones = boneTransforms;
            skinRenderer.sharedMesh = mesh;
            // Bone 0 is the root, because the interpreter's constructor rejects any model whose
            // only root is not submodel 0.
            skinRenderer.rootBone = boneTransforms[0];

            return polymodelGo;
        }


        /// <summary>
        /// These are animation state numbers. SetRobotAnimState multiplies a gun number by
        /// N_ANIM_STATES and adds one of these to find the block entry.
        /// </summary>
        private const int AS_REST = 0;
        private const int AS_ALERT = 1;
        private const int AS_FIRE = 2;
        private const int AS_RECOIL = 3;
        private const int AS_FLINCH = 4;
        private const int N_ANIM_STATES = 5;


        /// <summary>
        /// These are the opcode numbers Process dispatches on; OP_EOF ends the current Process
        /// call.
        /// </summary>
        private const int OP_EOF = 0;
        private const int OP_DEFPOINTS = 1;
        private const int OP_FLATPOLY = 2;
        private const int OP_TMAPPOLY = 3;
        private const int OP_SORTNORM = 4;
        private const int OP_RODBM = 5;
        private const int OP_SUBCALL = 6;
        private const int OP_DEFP_START = 7;
        private const int OP_GLOW = 8;
        private const int MAX_POINTS_PER_POLY = 25;
        private const int MAX_INTERP_COLORS = 100;
        /// <summary>
        /// Sizes the scratch point table that the DEFPOINTS and DEFP_START opcodes fill and the
        /// polygon opcodes index into.
        /// </summary>
        private const int MAX_POLYGON_VECS = 1000;



        /// <summary>
        /// Turns one model's bytecode into geometry. The constructor builds the bone transforms and
        /// then runs Process from offset 0, which sorts polygons into one SubMeshBuilder per
        /// texture index with their points already in model space. GetMesh then merges the builders
        /// into a single skinned Mesh.
        /// </summary>
        class PolymodelInterpreter
        {
            /// <summary>
            /// Set by OP_GLOW and reset to -1 by the next textured polygon. Both light branches
            /// currently give 1.0, so the value does not change the output.
            /// </summary>
            int glowNum = -1;
            /// <summary>
            /// Bind-time data for one submodel. JointToWorld is filled in by ResolveTransform;
            /// until then the default is identity.
            /// </summary>
            public class BoneInfo
            {
                public int Parent = -1;
                public Quaternion LocalRotation = Quaternion.identity;
                public Vector3 LocalOffset = Vector3.zero;
                public Matrix4x4 JointToWorld = Matrix4x4.identity;
            }



            /// <summary>
            /// Collects the polygons for one texture index, where -1 means flat-coloured. Vertices
            /// are deduplicated, and polygons are stored as fan-split triangle indices local to
            /// this builder.
            /// </summary>
            class SubMeshBuilder
            {
                /// <summary>
                /// As with the other comparers, dictionary lookups use value equality, so
                /// RegisterVertex merges equal vertices.
                /// </summary>
                public class FatVertex : IComparer<FatVertex>, IComparer
                {
                    public Vector3 Pos;
                    public Vector2 UV;
                    public ushort VertColor;
                    public int SubmodelIndex;

                    public FatVertex(Vector3 pos, Vector2 uv, ushort vertColor, int submodelIndex)
                    {
                        Pos = pos;
                        UV = uv;
                        VertColor = vertColor;
                        SubmodelIndex = submodelIndex;
                    }

                    public int Compare(object a, object b)
                    {
                        return Compare((FatVertex)a, (FatVertex)b);
                    }

                    public override bool Equals(object obj)
                    {
                        return obj is FatVertex && Compare(this, (FatVertex)obj) == 0;
                    }

                    public override int GetHashCode()
                    {
                        // Mixes every field Compare checks, so vertices that compare equal also
                        // hash equal.
                        return (SubmodelIndex * 65599 + VertColor) ^ Pos.x.GetHashCode() ^ (Pos.y.GetHashCode() * 31) ^ (Pos.z.GetHashCode() * 17) ^ (UV.x.GetHashCode() * 7) ^ UV.y.GetHashCode();
                    }

                    /// <summary>
                    /// Orders by submodel, then colour, then position x, y, z, then UV x, y.
                    /// Vertices from different submodels never merge, which keeps each one bound to
                    /// its own bone.
                    /// </summary>
                    public int Compare(FatVertex a, FatVertex b)
                    {
                        if(object.ReferenceEquals(a, b))
                        {
                            return 0;
                        }
                        if(a.SubmodelIndex < b.SubmodelIndex)
                        {
                            return -1;
                        }
                        if(a.SubmodelIndex > b.SubmodelIndex)
                        {
                            return 1;
                        }
                        if(a.VertColor < b.VertColor)
                        {
                            return -1;
                        }
                        if(a.VertColor > b.VertColor)
                        {
                            return 1;
                        }

                        if(a.Pos.x < b.Pos.x)
                        {
                            return -1;
                        }
                        if(a.Pos.x > b.Pos.x)
                        {
                            return 1;
                        }
                        if(a.Pos.y < b.Pos.y)
                        {
                            return -1;
                        }
                        if(a.Pos.y > b.Pos.y)
                        {
                            return 1;
                        }
                        if(a.Pos.z < b.Pos.z)
                        {
                            return -1;
                        }
                        if(a.Pos.z > b.Pos.z)
                        {
                            return 1;
                        }

                        if(a.UV.x < b.UV.x)
                        {
                            return -1;
                        }
                        if(a.UV.x > b.UV.x)
                        {
                            return 1;
                        }
                        if(a.UV.y < b.UV.y)
                        {
                            return -1;
                        }
                        if(a.UV.y > b.UV.y)
                        {
                            return 1;
                        }
                        return 0;
                    }
                }

                /// <summary>
                /// The texture number this builder serves; GetMesh copies it into localTmaps.
                /// </summary>
                public int TextureIndex = -1;
                Dictionary<FatVertex, int> m_mapVertexToIndex = new Dictionary<FatVertex, int>();
                List<FatVertex> m_flattenedList = new List<FatVertex>();
                List<int> m_indices = new List<int>();

                public SubMeshBuilder()
                {

                }

                /// <summary>
                /// The first sighting of a vertex gets index Count, and later equal vertices get
                /// that same index. Indices therefore stay aligned with m_flattenedList.
                /// </summary>
                public int RegisterVertex(Vector3 pos, Vector2 uv, ushort vertColor, int submodelIndex)
                {
                    var fatVert = new FatVertex(pos, uv, vertColor, submodelIndex);
                    int resultIndex;
                    if(m_mapVertexToIndex.TryGetValue(fatVert, out resultIndex))
                    {
                        return resultIndex;
                    }
                    resultIndex = m_mapVertexToIndex.Count;
                    m_mapVertexToIndex.Add(fatVert, resultIndex);
                    m_flattenedList.Add(fatVert);

                    return resultIndex;
                }

                /// <summary>
                /// Splits a polygon as a fan from its first index. Five indices give triangles
                /// (0,1,2), (0,2,3) and (0,3,4), while fewer than three give none.
                /// </summary>
                public void AddPolygon(int[] indices)
                {
                    int numIndices = indices.Length;
                    var iC = numIndices - 2;

                    for(int i=0; i < iC; ++i)
                    {
                        var baseVert = indices[0];
                        var secondVert = indices[i+1];
                        var thirdVert = indices[i+2];

                        m_indices.Add(baseVert);
                        m_indices.Add(secondVert);
                        m_indices.Add(thirdVert);
                    }
                }

                public int NumVerts
                {
                    get
                    {
                        return m_flattenedList.Count;
                    }
                }

                public int NumIndices
                {
                    get
                    {
                        return m_indices.Count;
                    }
                }

                /// <summary>
                /// Returned in registration order, so element i belongs to vertex index i.
                /// </summary>
                public Vector3[] GetVertPositions()
                {
                    var iC = NumVerts;
                    var results = new Vector3[iC];
                    for(int i=0; i!=iC; ++i)
                    {
                        results[i] = m_flattenedList[i].Pos;
                    }
                    return results;
                }
                public Vector2[] GetVertUVs()
                {
                    var iC = NumVerts;
                    var results = new Vector2[iC];
                    for(int i=0; i!=iC; ++i)
                    {
                        results[i] = m_flattenedList[i].UV;
                    }
                    return results;
                }

                public ushort[] GetVertColorData()
                {
                    var iC = NumVerts;
                    var results = new ushort[iC];
                    for(int i=0; i!=iC; ++i)
                    {
                        results[i] = m_flattenedList[i].VertColor;
                    }
                    return results;
                }

                /// <summary>
                /// Every vertex is bound with full weight to exactly one bone, the one for its
                /// submodel.
                /// </summary>
                public BoneWeight[] GetBoneWeights()
                {
                    var iC = NumVerts;
                    var results = new BoneWeight[iC];

                    for(int i=0; i!=iC; ++i)
                    {
                        var subModelIndex = m_flattenedList[i].SubmodelIndex;
                        results[i].boneIndex0 = subModelIndex;
                        results[i].boneIndex1 = 0;
                        results[i].boneIndex2 = 0;
                        results[i].boneIndex3 = 0;
                        results[i].weight0 = 1;
                        results[i].weight1 = 0;
                        results[i].weight2 = 0;
                        results[i].weight3 = 0;
                    }

                    return results;
                }

                /// <summary>
                /// ToArray returns a fresh copy, so when GetMesh shifts these indices the builder's
                /// own list is left unchanged.
                /// </summary>
                public int[] GetIndices()
                {
                    return m_indices.ToArray();
                }
            }

            /// <summary>
            /// Enumeration order of this dictionary sets the submesh order in GetMesh, and so the
            /// order of localTmaps.
            /// </summary>
            Dictionary<int, SubMeshBuilder> m_textureToSubmeshBuilder = new Dictionary<int, SubMeshBuilder>();
            /// <summary>
            /// A scratch point table shared by all submodels. Each DEFPOINTS or DEFP_START
            /// overwrites part of it, and polygon vertex numbers index into it.
            /// </summary>
            Vector3[] submodelVerts = new Vector3[MAX_POLYGON_VECS];
            private BoneInfo[] m_bones;

            /// <summary>
            /// Decodes 16.16 fixed point: the arithmetic shift gives the signed integer part and
            /// the low 16 bits give the fraction. For example, 0x00018000 gives 1 + 0.5 = 1.5, and
            /// 0xFFFE8000 gives -2 + 0.5 = -1.5.
            /// </summary>
            static float FixedToFloat(int asInt)
            {
                float fractionalPart = (asInt & 0x0ffff) / 65536.0f;
                float integerPart = (float)(asInt >> 16);

                return integerPart + fractionalPart;
            }

            /// <summary>
            /// Requires exactly one root submodel, and it must be submodel 0. Each child's offset
            /// is scaled, and every bone's JointToWorld is resolved before Process runs, because
            /// PushTriangle transforms points by the current submodel's JointToWorld.
            /// </summary>
            public PolymodelInterpreter(ref PolymodelInfo polymodel)
            {
                int numSubmodels = polymodel.NumModels;
                m_bones = new BoneInfo[numSubmodels];

                int root = -1;
                for(int i = 0; i != numSubmodels; ++i)
                {
                    var parent = polymodel.SubmodelParents[i];
                    if(parent == -1)
                    {
                        if(root != -1)
                        {
                            throw new System.Exception("Expected only one root transform");
                        }
                        if(i != 0)
                        {
                            throw new System.Exception("Was hoping the first bone was the root");
                        }
                        m_bones[i] = new BoneInfo();
                        root = i;
                    }
                    else
                    {
                        var v = polymodel.SubmodelOffsets[i];

                        m_bones[i] = new BoneInfo();
                        m_bones[i].Parent = parent;
                        m_bones[i].LocalRotation = Quaternion.identity;
                        m_bones[i].LocalOffset = new Vector3(v.x*GlobalScalingFactor, v.y*GlobalScalingFactor, v.z*GlobalScalingFactor);
                    }
                }

                // Also covers the case of zero submodels, which leaves root at -1 and throws here.
                if(root == -1)
                {
                    throw new System.Exception("Didn't find a root???");
                }

                // Only the root starts marked resolved, and its JointToWorld stays identity.
                bool[] transformResolved = new bool[numSubmodels];
                for(int i=0; i!=numSubmodels; ++i)
                {
                    transformResolved[i] = i==root;
                }

                for(int i=0; i!=numSubmodels; ++i)
                {
                    if(transformResolved[i])
                    {
                        continue;
                    }

                    ResolveTransform(i, transformResolved);
                }

                Process(polymodel.ModelData, 0, 0);
            }

            /// <summary>
            /// Resolves the parent first, then combines this bone's local offset and rotation with
            /// the parent's JointToWorld. Rotations are identity here, so this adds offsets: a
            /// child at (0,1,0) under a parent at (2,0,0) resolves to (2,1,0). Parents must form a
            /// tree leading back to the root.
            /// </summary>
            private void ResolveTransform(int index, bool[] transformResolved)
            {
                if(transformResolved[index])
                {
                    return;
                }

                var parent = m_bones[index].Parent;
                ResolveTransform(parent, transformResolved);
                var localMatrix = Matrix4x4.TRS(m_bones[index].LocalOffset, m_bones[index].LocalRotation, Vector3.one);

                m_bones[index].JointToWorld = localMatrix * m_bones[parent].JointToWorld;

                transformResolved[index] = true;
            }


            public BoneInfo[] Bones
            {
                get
                {
                    return m_bones;
                }
            }

            /// <summary>
            /// Inverts each JointToWorld. PushTriangle already moved vertices into model space with
            /// those matrices, so the bind poses map them back into each bone's local frame for
            /// skinning.
            /// </summary>
            public Matrix4x4[] BindPoses
            {
                get
                {
                    return m_bones.Select(b => b.JointToWorld.inverse).ToArray();
                }
            }

            /// <summary>
            /// Reads a signed 16-bit value in the platform's byte order. Opcodes, counts, offsets
            /// and colours all come through here.
            /// </summary>
            private int GetWord(byte[] p, int offset)
            {
                return BitConverter.ToInt16(p, offset);
            }

            private int[] GetWords(byte[] p, int offset, int count)
            {
                int[] results = new int[count];
                for(int i = 0; i!=count; ++i)
                {
                    results[i] = BitConverter.ToInt16(p, offset);
                    offset = offset + sizeof(Int16);
                }
                return results;
            }

            /// <summary>
            /// Reads 32 bits and converts them from 16.16 fixed point to float.
            /// </summary>
            private float GetFixedFloat(byte[] p, int offset)
            {
                int val = BitConverter.ToInt32(p, offset);
                return FixedToFloat(val);
            }

            /// <summary>
            /// Reads three consecutive 4-byte fixed values, 12 bytes in all; sizeof(float) is used
            /// here only as the 4-byte stride.
            /// </summary>
            private Vector3 GetVector(byte[] p, int offset)
            {
                var vec = new Vector3();
                vec.x = GetFixedFloat(p, offset);
                vec.y = GetFixedFloat(p, offset + sizeof(float));
                vec.z = GetFixedFloat(p, offset + sizeof(float) + sizeof(float));

                return vec;
            }

            private Vector3[] GetVectors(byte[] p, int offset, int count)
            {
                Vector3[] results = new Vector3[count];

                for(int i=0; i!=count; ++i)
                {
                    results[i] = new Vector3();
                    results[i].x = GetFixedFloat(p, offset);
                    results[i].y = GetFixedFloat(p, offset + sizeof(float));
                    results[i].z = GetFixedFloat(p, offset + sizeof(float) + sizeof(float));
                    offset += 12;
                }

                return results;
            }

            /// <summary>
            /// Takes five bits per channel and multiplies by 8, ignoring the top bit and always
            /// setting alpha to 255. For example, 0x7FFF gives (248,248,248), and 0xFFFF, the
            /// textured-polygon marker, gives the same.
            /// </summary>
            private Color32 Convert1555RGBToColor32(UInt16 col)
            {
                byte a = 255;
                byte r = (byte)((((col >> 10)&0x1F)) * 8);
                byte g = (byte)((((col >> 5 )&0x1F)) * 8);
                byte b = (byte)((((col      )&0x1F)) * 8);
                return new Color32(){a=a,r=r,g=g,b=b};
            }

        /// <summary>
        /// Builds a rotation matrix from the sines and cosines of pitch, bank and heading. With all
        /// angles zero it returns the identity.
        /// </summary>
        public static Matrix4x4 SinCos2Matrix(double sinP, double cosP, double sinB, double cosB, double sinH, double cosH)
        {
           double sbsh = sinB*sinH;
           double cbch = cosB*cosH;
           double cbsh = cosB*sinH;
           double sbch = sinB*cosH;

           Matrix4x4 rot = Matrix4x4.identity;

           rot.m00 = (float)(cbch + sinP*sbsh);
           rot.m01 = (float)(sinP*cbsh - sbch);
           rot.m02 = (float)(sinH*cosP);

           rot.m10 = (float)(sinB*cosP);
           rot.m11 = (float)(cosB*cosP);
           rot.m12 = (float)(-sinP);

           rot.m20 = (float)(sinP*sbch - cbsh);
           rot.m21 = (float)(sbsh + sinP*cbch);
           rot.m22 = (float)(cosH*cosP);
           return rot;
        }

        /// <summary>
        /// Maps a signed 16-bit angle onto -π to π. -32768 gives -π, 32767 gives π, and 16384 gives
        /// about 0.50002π.
        /// </summary>
        public static double AngleToRadian(short angle)
        {
            double fangle = (angle < 0)?(angle/32768.0):(angle/32767.0);
            return fangle * Math.PI;
        }

       public static Matrix4x4 ConvertAnimAngleToMatrix(double pitchRadians, double headingRadians, double bankRadians)
        {
            double sinp = Math.Sin(pitchRadians);
            double cosp = Math.Cos(pitchRadians);

            double sinh = Math.Sin(headingRadians);
            double cosh = Math.Cos(headingRadians);

            double sinb = Math.Sin(bankRadians);
            double cosb = Math.Cos(bankRadians);

            return SinCos2Matrix(sinp, cosp, sinb, cosb, sinh, cosh);
        }

           /// <summary>
           /// Converts each component of the stored angle vector to radians and then builds the
           /// matrix; CreatePolymodel uses this for each bone's starting rotation.
           /// </summary>
           public static Matrix4x4 ConvertAnimAngleToMatrix(ObjectInfo.RenderTypePolymodelInfo.AngleVec angleVec)
        {
            return ConvertAnimAngleToMatrix(AngleToRadian(angleVec.Pitch), AngleToRadian(angleVec.Heading), AngleToRadian(angleVec.Bank));
        }

            /// <summary>
            /// Concatenates every builder's vertices, in dictionary order, into one set of arrays.
            /// Each builder's indices are shifted by its base offset, and its texture index is
            /// recorded in localTmaps at the matching submesh position. For example, if builder 0
            /// has 10 vertices, builder 1's index 3 becomes 13.
            /// </summary>
            public Mesh GetMesh(List<int> localTmaps, Color32[] paletteData, int descentVersion)
            {
                int numSubmeshes = m_textureToSubmeshBuilder.Count;
                // localTmaps is cleared before filling, so afterwards localTmaps.Count equals the
                // submesh count.
                localTmaps.Clear();

                var orderedVertBuilders = m_textureToSubmeshBuilder.Select(kvp => kvp.Value).ToArray();
                var submeshBaseOffsets = new int[orderedVertBuilders.Length];

                var overallVertCount = 0;
                for(int i=0; i!=orderedVertBuilders.Length; ++i)
                {
                    submeshBaseOffsets[i] = overallVertCount;
                    overallVertCount += orderedVertBuilders[i].NumVerts;

                    localTmaps.Add(orderedVertBuilders[i].TextureIndex);
                }

                var treeVerts = new Vector3[overallVertCount];
                var treeUVs = new Vector2[overallVertCount];
                var treeColors = new Color32[overallVertCount];
                var treeBoneWeights = new BoneWeight[overallVertCount];

                var white = new Color32((byte)255, (byte)255, (byte)255, (byte)255);

                for(int i=0; i!= orderedVertBuilders.Length; ++i)
                {
                    var builder = orderedVertBuilders[i];
                    var numVertsInBuilder = builder.NumVerts;
                    var baseOffset = submeshBaseOffsets[i];

                    var vertPositions = builder.GetVertPositions();
                    var vertUVs = builder.GetVertUVs();

                    Color32[] vertColors;
                    // For DescentVersion 1 the colour is a palette index, and 65535 (pushed by
                    // textured polygons) becomes white. Other versions decode the value as 1555
                    // RGB instead.
                    if(descentVersion == 1)
                    {
                        vertColors = builder.GetVertColorData().Select(pEntry =>
                        {
                            return pEntry == 65535 ? white : paletteData[pEntry];
                        }).ToArray();
                    }
                    else
                    {
                        vertColors = builder.GetVertColorData().Select(pEntry =>
                        {
                            return Convert1555RGBToColor32(pEntry);
                        }).ToArray();
                    }

                    var vertBoneWeights = builder.GetBoneWeights();

                    for(int j=0; j!=numVertsInBuilder; ++j)
                    {
                        treeVerts[baseOffset+j] = vertPositions[j];
                        treeUVs[baseOffset+j] = vertUVs[j];
                        treeColors[baseOffset+j] = vertColors[j];
                        treeBoneWeights[baseOffset+j] = vertBoneWeights[j];
                    }
                }

                var treeMesh = new Mesh();

                // Trying to match up our actual vertex data along with any loaded weightings
                treeMesh.Clear();
                treeMesh.vertices = treeVerts;
                treeMesh.uv = treeUVs;
                treeMesh.colors32 = treeColors;

                treeMesh.boneWeights = treeBoneWeights;
                // Bone weights and bind poses must be set with the vertices so the
                // SkinnedMeshRenderer can deform this mesh by submodel.
                treeMesh.bindposes = BindPoses;

                treeMesh.subMeshCount = numSubmeshes;

                for(int i=0; i!=orderedVertBuilders.Length; ++i)
                {
                    var builderIndices = orderedVertBuilders[i].GetIndices();
                    var numIndices = builderIndices.Length;
                    var baseOffset = submeshBaseOffsets[i];

                    for(int j=0; j!=numIndices; ++j)
                    {
                        // Converts builder-local indices into indices into the concatenated vertex
                        // array.
                        builderIndices[j] = builderIndices[j] + baseOffset;
                    }

                    treeMesh.SetTriangles(builderIndices, i);
                }

                treeMesh.RecalculateNormals();
                treeMesh.RecalculateBounds();
                treeMesh.Optimize();

                return treeMesh;
            }
            /// <summary>
            /// Pushes a whole polygon, not just a triangle. It fetches or creates the builder for
            /// the texture, transforms each referenced scratch point into model space, registers
            /// the vertices and fan-splits the result. Flat polygons (texture -1) get UV (0,0) and
            /// their colour; textured ones take UV from uvls and the colour passed in.
            /// </summary>
            private void PushTriangle(int[] indices, int tmapIndex, Vector3[] uvls, ushort flatColor, Matrix4x4 submodelTransform, int submodelIndex)
            {
                SubMeshBuilder meshBuilder;
                if(!m_textureToSubmeshBuilder.TryGetValue(tmapIndex, out meshBuilder))
                {
                    meshBuilder = new SubMeshBuilder();
                    meshBuilder.TextureIndex = tmapIndex;
                    m_textureToSubmeshBuilder.Add(tmapIndex, meshBuilder);
                }
                int numIndices = indices.Length;// E.g. 3
                var idxs = new int[numIndices];
                if(tmapIndex==-1)
                {
                    var uv = new Vector2(0, 0);

                    for(int i=0; i!=numIndices; ++i)
                    {
                        var vert = this.submodelVerts[indices[i]];
                        var vertTransformed = submodelTransform.MultiplyPoint3x4(vert);
                        idxs[i] = meshBuilder.RegisterVertex(vertTransformed, uv, flatColor, submodelIndex);
                    }
                }
                else
                {
                    for(int i=0; i!=numIndices; ++i)
                    {
                        var vert = this.submodelVerts[indices[i]];
                        var vertTransformed = submodelTransform.MultiplyPoint3x4(vert);

                        var uv = new Vector2(uvls[i].x, uvls[i].y);
                        idxs[i] = meshBuilder.RegisterVertex(vertTransformed, uv, flatColor, submodelIndex);
                    }
                }

                meshBuilder.AddPolygon(idxs);
            }

            /// <summary>
            /// Steps through the bytecode opcode by opcode until an OP_EOF word. Each case advances
            /// offset by the size of its own record. OP_SORTNORM and OP_SUBCALL recurse into
            /// sub-streams at offsets relative to their own opcode, and OP_SUBCALL switches the
            /// submodel, and so the bone transform, for that sub-stream.
            /// </summary>
            private void Process(byte[] p, int offset, int submodelIndex)
            {
                while(GetWord(p, offset) != OP_EOF)
                {
                    switch(GetWord(p, offset))
                    {
                    case OP_DEFPOINTS:
                    {
                        // Record layout: the count is at +2 and the points start at +4,
                        // overwriting scratch entries from 0. The record is 4 + 12n bytes long.
                        int n = GetWord(p, offset + 2);
                        var verts = GetVectors(p, offset + 4, n);
                        for(int i=0; i!=n; ++i)
                        {
                            this.submodelVerts[i] = verts[i] * GlobalScalingFactor;
                        }
                        offset += n * 12 + 4;
                    }
                        break;
                    case OP_DEFP_START:
                    {
                        // Record layout: the count is at +2, the start slot at +4 and the points
                        // at +8. With n = 3 and s = 10, slots 10-12 are filled and offset advances
                        // by 44.
                        int n = GetWord(p, offset +  2);
                        int s = GetWord(p, offset +  4);

                        var verts = GetVectors(p, offset +  8, n);
                        for(int i=0; i!=n; ++i)
                        {
                            this.submodelVerts[i+s] = verts[i]*GlobalScalingFactor;
                        }
                        offset += n * 12 + 8;
                    }
                        break;
                    case OP_FLATPOLY:
                    {
                        // Record layout: the count is at +2, the normal at +4, a point at +16, the
                        // colour at +28 and the vertex numbers at +30. The normal and point are
                        // read but not used.
                        int n = GetWord(p, offset +  2);
                        var normal = GetVector(p, offset +  4);
                        var combinedData = GetVector(p, offset + 16);

                        // Flat shaded polygons always have an RGBA or 15-bit per pixel Pal entry
                        ushort btRGBA = (ushort)GetWord(p, offset + 28);

                        var ptVertNums = GetWords(p, offset + 30, n);
                        PushTriangle(ptVertNums, -1, null, btRGBA, this.m_bones[submodelIndex].JointToWorld, submodelIndex);

                        // The vertex list is padded to an odd number of words: n = 3 takes 3 words
                        // (36 bytes in total), while n = 4 takes 5 words (40 bytes).
                        offset = offset + 30 + ((n & ~0x01) + 1) * sizeof(Int16);
                    }
                        break;
                    case OP_TMAPPOLY:
                    {
                        int n = GetWord(p, offset + 2);
                        var norm = GetVector(p, offset + 4);
                        var avgZ = GetVector(p, offset + 16);

                        float lightR, lightG, lightB;
                        if(glowNum < 0)
                        {
                            float light = 1.0f;
                            lightR = lightG = lightB = light;
                        }
                        else
                        {
                            float glowLight = 1.0f;
                            lightR = lightG = lightB = glowLight;
                            glowNum = -1;
                        }

                        // The UVL triples follow the padded vertex list, with 12 bytes per vertex.
                        var uvls = GetVectors(p, offset + 30 + ((n & ~0x01) + 1) * sizeof(Int16), n);

                        for(int j=0; j!=n; ++j)
                        {
                            // Stores the average of the three light values in z. Both branches
                            // above set them to 1.0, and PushTriangle reads only x and y.
                            uvls[j].z = (lightR + lightG + lightB)/3.0f;
                        }

                        var ptVertNums = GetWords(p, offset + 30, n);
                        var textureIndex = GetWord(p, offset + 28);

                        PushTriangle(ptVertNums, textureIndex, uvls, UInt16.MaxValue, this.m_bones[submodelIndex].JointToWorld, submodelIndex);

                        // Skips the padded vertex list and the UVLs. With n = 4 that is 30 + 10 +
                        // 48 = 88 bytes.
                        offset = offset + 30 + ((n & ~0x01) + 1) * sizeof(Int16) + n * 12;
                    }
                        break;
                    case OP_SORTNORM:
                    {
                        // Both subtrees are processed one after the other, with no ordering by the
                        // plane, so the mesh contains the geometry of both. The normal and point
                        // are read but not used.
                        var normal = GetVector(p, offset +  4);
                        var refp = GetVector(p, offset + 16);
                        int frontOffset = GetWord(p, offset + 28);
                        int backOffset = GetWord(p, offset + 30);

                        // Side A
                        Process(p, offset+frontOffset, submodelIndex);

                        // Side B
                        Process(p, offset+backOffset, submodelIndex);

                        offset += 32;
                    }
                        break;
                    case OP_RODBM:
                    {
                        // The record's fields are read and skipped, and no geometry is produced
                        // for this opcode.
                        int n = GetWord(p, offset + 2);
                        var refp = GetVector(p, offset +  4);
                        float radius = GetFixedFloat(p, offset + 16);
                        var normal = GetVector(p, offset +  20);
                        float width = GetFixedFloat(p, offset + 32);
                        offset = offset + 36;
                    }
                        break;
                    case OP_GLOW:
                    {
                        // Stores the glow number for the next textured polygon, which resets it to
                        // -1.
                        glowNum  = GetWord(p, offset + 2);
                        offset += 4;
                    }
                        break;
                    case OP_SUBCALL:
                    {
                        // The nested stream is processed with the new submodel number, so its
                        // polygons use that submodel's bone transform and bone weight; the vector
                        // read here is not used.
                        int newSubmodelNum = GetWord(p, offset +  2);
                        var vec = GetVector(p, offset +  4);
                        int modelOffset = GetWord(p, offset + 16);
                        Process(p, offset+modelOffset, newSubmodelNum);

                        offset += 20;
                    }
                        break;
                    }
                }
            }
        }
    }
}
