/// <summary>
/// The scenes of the build; Scenes.GetSceneName gives each one's scene name.
/// </summary>
public enum SceneEnum { Core, Menu, Market, Story_City, GamePlay_1, GamePlay_2, GamePlay_3, GamePlay_4, GamePlay_5 }
